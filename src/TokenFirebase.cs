/*
 * Serializable record tying a player and app to a token, OS and country.
 */
using System;

[System.Serializable]
public class TokenFirebase
{
    public int id;
    public string app_name;
    public int player_id;
    public string token;
    public string os;
    public string osversion;
    public string country;

}
