/*
 * Holds ViewCampaign's fields plus a record id and string timestamps.
 */
using System;

[System.Serializable]
public class ViewCampaignCreated
{
    public int player_id;
    public int endurance_time;
    public string updated_at;
    public string created_at;
    public int id;
}
