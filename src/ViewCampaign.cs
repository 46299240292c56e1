/*
 * Serializable record of a player id and an endurance time value.
 */
using System;

[System.Serializable]
public class ViewCampaign
{
    public int player_id;
    public int endurance_time;
}
