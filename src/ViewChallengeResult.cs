/*
 * Serializable challenge outcome with message, result text, coins, balance, head images and a
 * rematch flag.
 */
using System;

[System.Serializable]
public class ViewChallengeResult
{
    /* Victory */
    public string msg;
    public string challenged_name;
    public string challenged_img;

    /* Victory, defeat, draw */
    public string result;
    public int coins;
    public int balance;
    public string challenger_head_img;
    public string challenged_head_img;
    public bool isRemachAvailable;
}
