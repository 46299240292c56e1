/*
 * Serializable record of a message, an id, a challenge id and a user token.
 */
using System;

[System.Serializable]
public class ViewRegistro
{
    public string msg;
    public int id;
    public int challenge_id;
    public string user_token;

    /// <summary>
    /// Prints id under the label user_id and leaves user_token out.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[CreateUserProfile: msg={0}, user_id={1}, challenge_id={2}", msg, id, challenge_id);
    }
}
