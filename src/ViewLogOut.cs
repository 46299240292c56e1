/*
 * Serializable record whose only field is a player id.
 */
using System;

[System.Serializable]
public class ViewLogOut
{
    public int player_id;
}
