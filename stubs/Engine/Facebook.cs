// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and the Example MenuBase/ConsoleBase
// that src's Pay sample derives from. There is no Facebook here: answers come from the profile that
// the caller hands in (FB.Profile); with none, a log-in is cancelled. Share, app requests and app
// links answer from their arguments. Canvas payments are billing: they answer unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<in T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IAppLinkResult : IResult { string Url { get; } }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }
    public interface IPayResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppLinkResult, IShareResult, IAppRequestResult, IPayResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; } = "";
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string Url { get; set; }
        public string PostId { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; } = new string[0];
    }

    /// <summary>
    /// Holds only the token string and user id, unlike the SDK's token, which also carries an
    /// expiration time and granted permissions.
    /// </summary>
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public string UserId { get; }
        public string TokenString { get; }
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    /// <summary>The Facebook account that a caller hands the stand-in.</summary>
    public class FacebookProfile
    {
        public string Id, FirstName, LastName, Email, AppLink;
        public Dictionary<string, string> Friends = new Dictionary<string, string>();
        public Texture2D Picture = new Texture2D(128, 128);
    }

    public static class FB
    {
        /// <summary>The account a log-in answers with; null makes every log-in cancelled.</summary>
        public static FacebookProfile Profile;
        /// <summary>Links shared, app requests sent (recipients) and payments asked (product, quantity, answered paid), in order.</summary>
        public static readonly List<Uri> Shared = new List<Uri>();
        public static readonly List<string[]> Requests = new List<string[]>();
        public static readonly List<(string product, int quantity, bool paid)> Payments = new List<(string, int, bool)>();
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// Completes at once: IsInitialized is set and onInitComplete runs before Init returns, and
        /// onHideUnity and authResponse are ignored, whereas the SDK initialises asynchronously and
        /// calls back later.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }
        /// <summary>
        /// Empty body: nothing is recorded, unlike the SDK, which logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }
        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>
        /// Permissions are ignored and no dialog is shown, unlike the SDK; the log-in succeeds
        /// whenever a profile is set.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var r = new Result();
            if (Profile == null) r.Cancelled = true;
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken("token-" + Profile.Id, Profile.Id);
                r.AccessToken = AccessToken.CurrentAccessToken;
                r.ResultDictionary["user_id"] = Profile.Id;
                r.RawResult = "{\"user_id\":\"" + Profile.Id + "\"}";
            }
            callback?.Invoke(r);
        }

        /// <summary>
        /// Nothing is sent: method and formData are ignored and the answer is built from the
        /// profile by the query's prefix, unlike the SDK, which calls the Graph API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var r = new Result();
            if (!IsLoggedIn || Profile == null) r.Error = "not logged in";
            else if (query.StartsWith("/me/picture")) r.Texture = Profile.Picture;
            else if (query.StartsWith("/me/friends"))
                r.ResultDictionary["data"] = Profile.Friends.Select(f => (object)new Dictionary<string, object> { ["id"] = f.Key, ["name"] = f.Value }).ToList();
            else
            {
                var fields = query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7).Split(',') : new string[0];
                var values = new Dictionary<string, string> { ["id"] = Profile.Id, ["first_name"] = Profile.FirstName, ["last_name"] = Profile.LastName, ["email"] = Profile.Email };
                r.ResultDictionary["id"] = Profile.Id;
                foreach (var f in fields) if (values.TryGetValue(f, out var v) && v != null) r.ResultDictionary[f] = v;
            }
            callback?.Invoke(r);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) =>
            callback?.Invoke(new Result { Url = Profile?.AppLink ?? "" });

        /// <summary>
        /// No share dialog appears, unlike the SDK, and contentTitle, contentDescription and
        /// photoURL are ignored.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            var r = new Result();
            if (!IsLoggedIn) r.Cancelled = true;
            else { Shared.Add(contentURL); r.PostId = Profile.Id + "_" + Shared.Count; Console.WriteLine("[facebook share] " + contentURL); }
            callback?.Invoke(r);
        }

        /// <summary>
        /// No request dialog appears, unlike the SDK, and excludeIds, maxRecipients, data and title
        /// are ignored.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var ids = (to ?? filters?.Select(f => f?.ToString()) ?? new string[0]).ToArray();
            var r = new Result { Cancelled = !IsLoggedIn };
            if (IsLoggedIn)
            {
                Requests.Add(ids);
                r.RequestID = "request-" + Requests.Count;
                r.To = ids;
                r.RawResult = "{\"request\":\"" + r.RequestID + "\",\"to\":\"" + string.Join(",", ids) + "\"}";
                Console.WriteLine("[facebook app request] " + message + " -> " + string.Join(",", ids));
            }
            callback?.Invoke(r);
        }

        public static class Canvas
        {
            /// <summary>Billing stand-in: a payment is recorded and answered unpaid.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
                string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Payments.Add((product, quantity, false));
                Console.WriteLine("[facebook pay] " + product + " x" + quantity + ": unpaid");
                callback?.Invoke(new Result { Error = "payment not completed", RawResult = "{\"error_code\":1383010,\"error_message\":\"unpaid\"}" });
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    /// <summary>The SDK example's console base: a text field and a button, pressed by a caller.</summary>
    public abstract class ConsoleBase : MonoBehaviour
    {
        /// <summary>What a user types into each labelled field, and the buttons pressed this draw.</summary>
        public readonly Dictionary<string, string> Typed = new Dictionary<string, string>();
        public readonly HashSet<string> Pressed = new HashSet<string>();
        protected bool Button(string label) => Pressed.Remove(label);
        protected void LabelAndTextField(string label, ref string text) { if (Typed.TryGetValue(label, out var t)) text = t; }
    }

    /// <summary>The SDK example's menu base: draws its menu and logs each result.</summary>
    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();
        public void OnGUI() => GetGui();
        protected void HandleResult(IResult result)
        {
            Debug.Log(result == null ? "Null Response" : result.Cancelled ? "Cancelled Response" : !string.IsNullOrEmpty(result.Error) ? "Error Response: " + result.Error : "Success Response: " + result.RawResult);
        }
    }
}
