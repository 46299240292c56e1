/*
 * Serializable record of a player's coin count with its own id.
 */
using System;

[System.Serializable]
public class Balance
{
    public int id;
    public int player_id;
    public int current_coins;
}
