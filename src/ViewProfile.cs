/*
 * Serializable player profile: coins, ranking position, badge, win and loss counts, name and
 * image, plus a list of Character entries and a list of Copas entries kept under the field name
 * events. Character holds asset names and per-platform URLs.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewProfile
{
    public string msg;
    public int coins;
    public int ranking_position;
    public List<Character> characters;
    public List<Copas> events;
    public int badge_id;
    public int wins;
    public int losses;
    public string player_name;
    public string img_src;
}

[System.Serializable]
public class Character
{
    public int head_id;
    public int idType;
    public string description;
    public string nameCharacter;
    public string shareImageUrl;
    public string img_src;
    public string prefab_name;
    public string texture_name;
    public string android_url;
    public string ios_url;
}

[System.Serializable]
public class Copas
{
    public string event_name;
    public string team_name;
    public string team_logo;
    public string share;
    public string cup_img;
}
