/*
 * Serializable record of a challenge score with player, challenge and time.
 */
using System;

[System.Serializable]
public class ViewChallengePlayed
{
    public int challenger_id;
    public int challenge_id;
    public int score;
    public string scored_at;
}
