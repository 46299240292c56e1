/*
 * Serializable event models. ViewEventDetail lists Teams, each holding ItemEvent entries; MyEvent
 * ties one Team to a player's registration, and ViewEvents wraps a list of MyEvent.
 * ViewEventRegistration pairs an event, a team and a player. Times and dates are plain strings
 * here and are not parsed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemEvent
{
    public int id;
    public string prefab_name;
    public string description;
    public string type;
    public bool consumable;
    public string rare;
    /// <summary>
    /// Here rare is a string and consumable a bool, while the store classes use int for consumable.
    /// </summary>
    public int coins_value;
    public string texture_name;
    public string android_url;
    public string ios_url;
    public string thumbnail;
    public string big_thumbnail;
    public string shareimage_urlt;
    public string created_at;
    public string updated_at;
}

[System.Serializable]
public class Team
{
    public int team_id;
    public string team_name;
    public string team_logo;
    public bool popular;
    public int position;
    public int player_count;
    public int coins;
    public List<ItemEvent> items;
}

[System.Serializable]
public class ViewEventDetail
{
    public int event_id;
    public string name;
    public int fee;
    public string type;
    public string starts_at;
    public string time_to_start;
    public string registration_ends_at;
    public string time_to_end_registration;
    public string expires_at;
    public string time;
    public string background;
    public string started_background;
    public List<Team> teams;
}

[System.Serializable]
public class ViewEventRegistration
{
    public int event_id;
    public int team_id;
    public int player_id;
}

[System.Serializable]
public class MyEvent
{
    public int event_id;
    public string time;
    public string name;
    public string registered_at;
    public string expires_at;
    /// <summary>
    /// A single Team, unlike the list in ViewEventDetail.
    /// </summary>
    public Team team;
}

[System.Serializable]
public class ViewEvents
{
    public List<MyEvent> events;
}
