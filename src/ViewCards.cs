/*
 * Serializable model of a card feed. ViewCards holds an event flag and a list of Feed entries, and
 * each Feed has a type and a list of Info items. Info nests action links, challenge details and
 * Facebook ids, and gathers its fields in grouped blocks for challenge, coins, quitter, ranking
 * and event data.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewCards
{
    public bool has_event;
    public List<Feed> feed;

}

[System.Serializable]
public class Feed
{
    public string type;
    public List<Info> info;


    public override string ToString()
    {
        // Shows only type, not the Info list.
        return string.Format("[Item: type={0}", type);
    }
}

[System.Serializable]
public class Info
{
    public string background;
    public string title;
    public string description;
    public string img_src;
    public string life_time;
    public int animation;

    public string challenger_img;
    public string challenger_name;
    public int challenge_coins;
    public int bet;
    public string challenged_img;
    public string challenged_name;

    public int coins;
    public int current_coins;
    public int transit_coins;
    public int ad_coins;

    public string quitter_img;
    public string quitter_name;

    public string name;
    public int position;
    public int badge_id;
    public int last_position_dif;
    public bool is_me;
    public bool started;
    public int user_id;

    public int event_id;
    public List<Actions> action;
    public ChallengeInfo challenge_info;
    
    public List<FacebookIDs> facebook_ids;
    public string id_facebook;

    /// <summary>
    /// Covers the display, challenge, quitter and ranking fields but leaves out current_coins,
    /// transit_coins, ad_coins, started, event_id, id_facebook and the nested objects.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Item: description={0}, title={1}, backgrount={2}, life_time={3}, img_src={4}, challenge_coins={5}, challenger_name={6}, challenger_img={7}, bet={8}, challenged_name={9}, challenged_img={10}, quitter_name={11}, quitter_img={12}, coins={13}, last_position_dif={14}, badge_id={15}, position={16}, name={17}, animation={18}, is_me{19}, user_id{20}", description, title, background,life_time, img_src, challenge_coins, challenger_name, challenger_img, bet, challenged_name, challenged_img, quitter_name, quitter_img, coins, last_position_dif, badge_id, position, name, animation, is_me, user_id);
    }
}

[System.Serializable]
public class FacebookIDs
{
    public string id_facebook;
}

[System.Serializable]
public class Actions
{
    public int id_action;
    public string img_src;
    public string link;
}

[System.Serializable]
public class ChallengeInfo
{
    public int id;
    /// <summary>
    /// Holds only the ids of distractors and power-ups, each wrapped in its own one-field class.
    /// </summary>
    public List<Disitractores> distractors;
    public List<PowrUps> power_ups;
}

[System.Serializable]
public class Disitractores
{
    public int id;
}

[System.Serializable]
public class PowrUps
{
    public int id;
}
