/*
 * Holds the server endpoint addresses as static strings, most built by appending a path to
 * mainUrl. Static field initializers run in textual order, so mainUrl must stay above the fields
 * that use it; otherwise they would read null and hold the path alone.
 */
using UnityEngine;

public class URLs
{
    /// <summary>
    /// Changing mainUrl at run time does not update the other fields, which copied its value once
    /// when the class was initialized.
    /// </summary>
    public static string mainUrl = "https://api.gameservice.example";
    public static string urlLogIn = mainUrl + "/api/login-ixronix";
    public static string urlSignUp = mainUrl + "/api/register-ixronix";
    public static string urlFBLogIn = mainUrl + "/api/login-facebook";
    public static string urlNoticeCampaign = mainUrl + "/api/campaign";
    public static string urlNoticeCoins = mainUrl + "/api/coin";
    public static string urlNoticeTransaction = mainUrl + "/api/transaction";
    public static string urlCreateChallenge = mainUrl + "/api/challenge/init";
    public static string urlSendResultChallenge = mainUrl + "/api/challenge/set-score";
    public static string urlStore = mainUrl + "/api/product/store";
    public static string urlProfile = mainUrl + "/api/profile";
    public static string urlGetPlayerData = mainUrl + "/api/player";
    public static string urlPlayerList = mainUrl + "/api/players-list";
    public static string urlUploadAvatar = mainUrl + "/api/upload-image";
    public static string urlFeed = mainUrl + "/api/feeds";
    public static string urlCancelChallenge = mainUrl + "/api/challenge/refuse";
    public static string urlLogOut = mainUrl + "/api/logout";
    public static string urlPNRegister = mainUrl + "/api/push-notification/registerdevice";
    public static string urlEvents = mainUrl + "/api/events";
    public static string urlEventRegistration = mainUrl + "/api/event-registrations";
    /// <summary>
    /// These last two use their own hosts and do not follow mainUrl.
    /// </summary>
    public static string urlInvite = "https://api.studio.example/api/friend/invite";
    public static string urlShareVictory = "https://web-testing.example/challengeStatus?token=1";
}
