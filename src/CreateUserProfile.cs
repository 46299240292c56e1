using System;
using UnityEngine.Scripting;

// The Preserve attribute prevents the class being stripped from the build when managed code stripping is enabled
[System.Serializable]
[Preserve]
public class CreateUserProfile
{
    [Preserve]
    public string email;
    [Preserve]
    public string user_name;
    [Preserve]
    public string gender;
    [Preserve]
    public string facebook_id;
    [Preserve]
    public string access_token;
    [Preserve]
    public string first_name;
    [Preserve]
    public string last_name;
    [Preserve]
    public string password;

    /// <summary>
    /// The output includes access_token and password in plain text.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[CreateUserProfile: email={0}, user_name={1}, gender={2}, facebook_id={3}, access_token={4}, first_name={5}, last_name={6}, password={7}", email, user_name, gender, facebook_id, access_token, first_name, last_name, password);
    }
}
