/*
 * Serializable ranking models. ViewRanking holds two InfoRanking lists, info and data, and Friends
 * splits InfoRanking entries into non-invited, invited and friends_info lists alongside a reward
 * coin amount. InfoRanking stores isFBLogin as an int, not a bool.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewRanking
{
    public List<InfoRanking> info;
    public List<InfoRanking> data;
}

[System.Serializable]
public class InfoRanking
{
    public string img_src;
    public string name;
    public int coins;
    public int transit_coins;
    public int position;
    public int badge_id;
    public int last_position_dif;
    public bool is_me;
    public string hours;
    public int isFBLogin;
    public int user_id;
    public int type;
    public string facebook_id;

    /// <summary>
    /// Leaves transit_coins out of the text.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Item: img_src={0}, name={1}, coins={2}, position={3}, badge_id={4}, last_position_dif={5}, is_me={6}, hours={7}, isFBLogin={8}, user_id{9}, type{10}, type{11}", img_src, name, coins, position, badge_id, last_position_dif, is_me, hours, isFBLogin, user_id, type, facebook_id);
    }
}

[System.Serializable]
public class Friends
{
    public int reward_coins;
    public List<InfoRanking> non_invited_friends_info;
    public List<InfoRanking> invited_friends_info;
    public List<InfoRanking> friends_info;
}
