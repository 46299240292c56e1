/*
 * Serializable challenge setup: bet, both player ids, event and team, type, secret flag,
 * distractor and power-up ids.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ViewChallenge
{
    public int bet;
    public int challenger_id;
    public int challenged_id;
    public int event_id;
    public int team_id;
    public string challenge_type;
    public bool isSecretChallenge;
    public List<int> distractores;
    public List<int> powerUps;

    public string challenged_at;
}
