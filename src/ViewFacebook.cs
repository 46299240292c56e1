/*
 * Serializable record of a referring player, an invited friend's Facebook id and a time.
 */
using System;

[System.Serializable]
public class ViewFacebook
{
    public int player_referrer_id;
    public string friend_facebook_id;
    public string invited_at;
}
