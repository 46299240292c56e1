/*
 * Connects the game to Facebook through the Facebook Unity SDK and writes what it learns into
 * GameManager's userData. InitFB or the login button start the session; AuthCallback stores the
 * token, then GetUserInfo sends Graph requests whose callbacks fill names, email, friends, app
 * link and imgTexture. The profile picture goes through a file cache under persistentDataPath,
 * becomes the profilePic sprite and is uploaded through Cloud, while loadImgUser and waitLoadImg
 * wait for that sprite and put it on a UI Image. The static isLoadOrDownloadImg flag lets loads
 * see one another, and gm must be set in Awake before any callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FBManager : MonoBehaviour
{
    private static FBManager _instance;
    public static FBManager Instance
    {
        get
        {
            // Adding the component here runs its Awake at once, which caches gm and keeps the new
            // object across scene loads.
            if (_instance == null)
            {
                var go = new GameObject("FBManager");
                _instance = go.AddComponent<FBManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set by GetProfilePicture; the download coroutine waits for it, and
    /// DownloadAndCacheOwnImg(null) falls back to it.
    /// </summary>
    public Texture2D imgTexture;

    private GameManager gm;

    /// <summary>
    /// Null until a cached file or imgTexture is turned into a sprite; loadImgUser and waitLoadImg
    /// treat null as not loaded yet.
    /// </summary>
    public Sprite profilePic { get; set; }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        // A later FBManager's Awake replaces this reference, so Instance returns the most recently
        // awakened one.
        _instance = this;
        // Every SDK callback below reads gm.userData, so this must run before any of them.
        gm = GameManager.Instance;
    }

    public void ButtonLogin()
    {
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        // AuthCallback runs when the SDK finishes the login dialog, whether it succeeded or not.
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    private void AuthCallback(ILoginResult result)
    {
        // The SDK's login state is checked instead of result, so an error and a cancel both reach
        // the else branch.
        if (FB.IsLoggedIn)
        {
            Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            gm.userData.fbUserid = aToken.UserId;
            gm.userData.fbAccessToken = aToken.TokenString;

            gm.userData.isFBLoggedIn = true;
            // GetUserInfo only sends the requests and their callbacks fill userData later, so
            // SignUpCloud below may run before name or email have arrived.
            GetUserInfo();

            // A mainId of 0 is taken to mean there is no cloud account yet, which triggers
            // sign-up.
            if (gm.userData.mainId == 0)
            {
                Cloud.instance.SignUpCloud();
            }
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    // Cacheo de imagen

    public void DownloadAndCacheOwnImg()
    {
        StartCoroutine(downloadAndCacheOwnImg());
    }

    IEnumerator downloadAndCacheOwnImg()
    {

        int frames = 0;
        // Waits for another load to finish, but only for up to 100 frames; after that it goes on
        // even though the flag is still set.
        while (isLoadOrDownloadImg)
        {
            frames += 1;
            yield return null; // wait for a frame                
            if (frames >= 100)
            {
                break;
            }
        }

        // An existing sprite skips all loading, and the flag is only cleared at the end.
        if (profilePic == null)
        {
            isLoadOrDownloadImg = true;

            string localFolder = Application.persistentDataPath + "/FriendImages";
            DirectoryInfo dirInfo = new DirectoryInfo(localFolder);
            string localName = localFolder + "/my_own_img";

            // File.Exists is false for a directory, so Create runs on every call; Create leaves an
            // existing folder as it is.
            if (!File.Exists(localFolder))
            {
                dirInfo.Create();
            }
            // A cached file is used only while logged in; without login the next branch leaves
            // profilePic null.
            if (File.Exists(localName) && gm.userData.isFBLoggedIn)
            {
                Debug.Log("Loading");
                byte[] imgBytes = File.ReadAllBytes(localName);
                // LoadImage resizes tex to the stored image, but the sprite rect assumes 128×128,
                // the size GetUserInfo requests from /me/picture.
                int tam = 128;
                Texture2D tex = new Texture2D(tam, tam);
                tex.LoadImage(imgBytes);
                // A default Vector2 pivot puts the sprite's origin at its bottom-left corner.
                profilePic = Sprite.Create(tex, new Rect(0, 0, tam, tam), new Vector2());

                yield return null; // wait for a frame
            }
            else if (gm.userData.isFBLoggedIn == false)
            {
                profilePic = null;
                isLoadOrDownloadImg = false;
            }
            else
            {
                // Waits with no frame limit for GetProfilePicture to set imgTexture; if that
                // request fails, this coroutine keeps waiting.
                while (imgTexture == null)
                {
                    yield return null;
                }

                // then save it to cache
                try
                {
                    Debug.Log("Saving image");
                    Debug.Log(localName);
                    File.WriteAllBytes(localName, imgTexture.EncodeToJPG());
                }
                catch (Exception ex)
                {
                    // After a failed write the code still builds the sprite and uploads; only the
                    // cache file is missing.
                    isLoadOrDownloadImg = false;
                    Debug.Log("Erroron saving: " + ex.Message);
                }
                Debug.Log("Ready to show");
                profilePic = Sprite.Create(imgTexture, new Rect(0, 0, imgTexture.width, imgTexture.height), new Vector2());

                // Each picture taken from imgTexture on this path is also sent to the server
                // through Cloud.UploadAvatar.
                Cloud.instance.UploadAvatar(imgTexture);
            }

        }

        isLoadOrDownloadImg = false;
    }

    /// <summary>
    /// Static, so all FBManager instances share it; it is true while a load or save runs, and
    /// downloadAndCacheOwnImg polls it.
    /// </summary>
    public static bool isLoadOrDownloadImg;
    /// <summary>
    /// A given picture (for this call only) or the own picture is cached and uploaded; a null call
    /// with no own picture loads from cache when present.
    /// </summary>
    public void DownloadAndCacheOwnImg(Texture2D img)
    {
        // With no argument, the Graph picture in imgTexture is used if it has already arrived.
        if (img == null) img = imgTexture;
        if (img != null)
        {
            isLoadOrDownloadImg = true;

            string localFolder = Application.persistentDataPath + "/FriendImages";
            DirectoryInfo dirInfo = new DirectoryInfo(localFolder);
            string localName = localFolder + "/my_own_img";

            if (!File.Exists(localFolder))
            {
                dirInfo.Create();
            }
            try
            {
                Debug.Log("Saving image");
                Debug.Log(localName);
                File.WriteAllBytes(localName, img.EncodeToJPG());
            }
            catch (Exception ex)
            {
                isLoadOrDownloadImg = false;
                Debug.Log("Erroron saving: " + ex.Message);
            }
            // The upload runs even when the write above threw, and this branch leaves profilePic
            // unchanged.
            Cloud.instance.UploadAvatar(img);
        }
        else
        {
            // Unlike the coroutine, this cache load ignores isFBLoggedIn; with no cached file,
            // profilePic stays null.
            string localFolder = Application.persistentDataPath + "/FriendImages";
            DirectoryInfo dirInfo = new DirectoryInfo(localFolder);
            string localName = localFolder + "/my_own_img";

            if (!File.Exists(localFolder))
            {
                dirInfo.Create();
            }
            if (File.Exists(localName))
            {
                Debug.Log("Loading");
                byte[] imgBytes = File.ReadAllBytes(localName);
                int tam = 128;
                Texture2D tex = new Texture2D(tam, tam);
                tex.LoadImage(imgBytes);
                profilePic = Sprite.Create(tex, new Rect(0, 0, tam, tam), new Vector2());
            }
        }
    }

    public void loadImgUser(Image img)
    {
        // With no sprite yet, a load starts and waitLoadImg assigns the sprite later; for example,
        // a cached file loaded synchronously by DownloadAndCacheOwnImg(null) lets waitLoadImg
        // assign it in its first step, before StartCoroutine returns.
        if (profilePic == null)
        {
            /* Si ya está loggeado carga de facebook */
            if (gm.userData.isFBLoggedIn)
            {
                StartCoroutine(downloadAndCacheOwnImg());
            }
            /* Sino por default */
            else
            {
                DownloadAndCacheOwnImg(null);
            }
            StartCoroutine(waitLoadImg(img));
        }
        else
        {
            img.sprite = profilePic;
        }
    }

    IEnumerator waitLoadImg(Image img)
    {
        // Polls once per frame with no timeout; if profilePic is never set, the coroutine keeps
        // running.
        while (profilePic == null)
        {
            yield return null;
        }
        img.sprite = profilePic;
    }


    // Login access token

    public void InitFB()
    {
        if (!FB.IsInitialized)
        {
            // SetInit runs when initialization completes and OnHide when the SDK hides or shows
            // the game; this path fetches no user info, which only a later InitFB call or a login
            // does.
            FB.Init(SetInit, OnHide);
        }
        else
        {
            bool available;
            // Carrier data or a local network count as online; with no connection the method only
            // logs.
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    available = true;
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    available = true;
                    break;
                default:
                    available = false;
                    Debug.Log("No internet connection available");
                    break;
            }
            if (available)
            {
                // Mirrors the SDK state, so this can also reset the flag to false; GetUserInfo is
                // sent whether or not the user is logged in.
                gm.userData.isFBLoggedIn = FB.IsLoggedIn;

                GetUserInfo();
            }
        }
    }

    private void SetInit()
    {
        // After a completed init this activates the app; otherwise it starts a second Init that
        // activates on completion, with no hide handler.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(()=>{
				FB.ActivateApp();
            }, null);
        }
    }

    private void OnHide(bool isGameShown)
    {
        // Freezes game time while SDK UI hides the game, and sets it back to 1 when shown rather
        // than to any earlier scale.
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    public void GetUserInfo()
    {
        print("obtiene user info");
        // Each request has its own callback that writes its own field, so the replies may arrive
        // in any order.
        FB.API("/me?fields=first_name", HttpMethod.GET, GetUserName);
        FB.API("/me?fields=last_name", HttpMethod.GET, GetUserLastName);
        FB.API("/me/picture?type=square&width=128&height=128", HttpMethod.GET, GetProfilePicture);
        FB.API("/me/friends?fields=id,name", HttpMethod.GET, GetFriendList);
        FB.API("/me?fields=email", HttpMethod.GET, GetEmail);
        FB.GetAppLink(AppLinkUrl);
    }

    private void GetUserName(IResult result)
    {
        if (result.Error == null)
        {
            gm.userData.fbUserName = result.ResultDictionary["first_name"].ToString();
        }
        else
        {
            Debug.Log("result.Error" + result.Error);
        }
    }

    private void GetUserLastName(IResult result)
    {
        if (result.Error == null)
        {
            gm.userData.fbLastName = result.ResultDictionary["last_name"].ToString();
        }
        else
        {
            Debug.Log("result.Error" + result.Error);
        }
    }

    private void GetEmail(IResult result)
    {
        // Any exception while reading the field stores an empty string; an error result leaves
        // email unchanged and logs nothing.
        if (result.Error == null)
        {
            try
            {
                gm.userData.email = result.ResultDictionary["email"].ToString();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                gm.userData.email = string.Empty;
            }
        }
    }

    // Cache profile image
    private void GetProfilePicture(IGraphResult result)
    {
        if (result.Error == null)
        {
            // Setting this releases the wait in downloadAndCacheOwnImg; on error imgTexture keeps
            // its old value.
            imgTexture = result.Texture;
        }
    }

    private void GetFriendList(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            return;
        }
        object raw_list;
        if (result.ResultDictionary.TryGetValue("data", out raw_list))
        {
            // The friends arrive as a list of objects, and CacheFriends casts each one to
            // Dictionary<string, object> to read its id.
            List<object> friends_list = (List<object>)raw_list;
            CacheFriends(friends_list);
        }
    }

    /// <summary>
    /// Appends to an existing non-empty list only the friends whose id is not cached yet, so
    /// calling GetUserInfo repeatedly adds no friend twice.
    /// </summary>
    private void CacheFriends(List<object> newFriends)
    {
        // A null or empty cache takes newFriends as it is, keeping that list reference. Otherwise
        // only unseen ids are appended, and Equals compares the boxed ids by value: cached ids {1,
        // 2} plus new {2, 3} give {1, 2, 3}. The check looks only at the list as it was before
        // AddRange, so an id repeated within one batch is added each time.
        if (gm.userData.fbFriends != null && gm.userData.fbFriends.Count > 0)
        {
            gm.userData.fbFriends.AddRange(newFriends.FindAll(f => !gm.userData.fbFriends.Exists(c => Equals(((Dictionary<string, object>)c)["id"], ((Dictionary<string, object>)f)["id"]))));
        }
        else
        {
            gm.userData.fbFriends = newFriends;
        }
    }


    private void AppLinkUrl(IAppLinkResult result)
    {
        // An empty or missing link URL is replaced by a fixed fallback address.
        if (!String.IsNullOrEmpty(result.Url))
        {
            gm.userData.fbAppLinkURL = result.Url;
        }
        else
        {
            gm.userData.fbAppLinkURL = "www.google.com";
        }
    }


    //SHARE
    public void Share(string urlPic)
    {
        // new Uri throws on a null or relative string before any share starts.
        FB.ShareLink(new Uri(urlPic), "Play Solnetro!!", string.Empty, null, ShareCallback);
    }

    private void ShareCallback(IShareResult result)
    {
        // Cancelled and failed shares are both logged here.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debug.Log(result.PostId);
        }
        else
        {
            // Share succeeded without postID
            Debug.Log("ShareLink success!");
        }
    }

    //INVITE

    public void Invite(string id)
    {
        string title = "Hey! Come and play this awesome game!";
        List<object> ids = new List<object>();
        ids.Add(id);
        // The callback switches ChallengeBH panels to the invited screen whatever the result,
        // including a cancel.
        FB.AppRequest(title, null, ids, null, null, null, null, delegate (IAppRequestResult result)
        {
            Debug.Log(result.RawResult);
            ChallengeBH.instance.cvScroll.SetActive(false);
            ChallengeBH.instance.cvInvited.SetActive(true);
            ChallengeBH.instance.ivitedScreen.SetActive(true);

        });

    }

    /// <summary>
    /// Sends the same request and makes the same panel change as Invite(string), for several ids at
    /// once.
    /// </summary>
    public void Invite(List<object> ids)
    {
        FB.AppRequest("Hey! Come and play this awesome game!", null, ids, null, null, null, null, delegate (IAppRequestResult result)
        {
            Debug.Log(result.RawResult);
            ChallengeBH.instance.cvScroll.SetActive(false);
            ChallengeBH.instance.cvInvited.SetActive(true);
            ChallengeBH.instance.ivitedScreen.SetActive(true);
        });
    }

    private void InviteCallBack(IResult result)
    {
        // Checks for a cancel before an error; a result with no error and an empty raw result logs
        // nothing.
        if (result.Cancelled)
        {
            Debug.Log("Invite cancelled");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("Invite on share");
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Invite success");
        }
    }
}
