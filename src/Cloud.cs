using Assets.Scripts;
using Assets.Scripts.Utility;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Cloud : Singleton<Cloud>
{
    /// <summary>
    /// Set in Awake; almost every request reads the player id, session, pending queues and coin
    /// total from gm.userData, so a public call made before Awake dereferences null.
    /// </summary>
    GameManager gm;

    /// <summary>
    /// Prefab used for the push banner; it needs an ActivateNotification component, because
    /// ActivateMessagePush reads one from each new instance to set its text.
    /// </summary>
    public GameObject pushPrefab;
    /// <summary>
    /// Banner currently on screen, or null when none is shown; ActivateMessagePush creates it and
    /// FinishShowPush destroys it once the queue is empty.
    /// </summary>
    private GameObject goPush;

    /// <summary>
    /// Push texts waiting to be shown, in arrival order; OnMessageReceived adds to it and each
    /// banner cycle removes one entry.
    /// </summary>
    public Queue<string> queueMsj = new Queue<string>();
    /// <summary>
    /// Static, so the banner-showing flag is shared by every Cloud instance while goPush is not;
    /// OnDestroy resets it to false so a later instance can show banners again.
    /// </summary>
    private static bool goPushEnable = false;

    private void Awake()
    {
        gm = GameManager.Instance;
    }

    #region --------@Requests---------
    #region ***** Players *****
    /// <summary>
    /// The status is sent as JSON to &lt;player url&gt;/&lt;idUser&gt;/status, e.g. idUser 42 posts
    /// {"status":…} to …/42/status. setStatus only starts the request, so no code here reacts to
    /// its answer.
    /// </summary>
    public void SetStatus(int status, int idUser)
    {
        ViewStatus vs = new ViewStatus
        {
            status = status
        };

        setStatus(idUser, URLs.urlGetPlayerData, vs);
    }

    /// <summary>
    /// downloadFeeds appends "/idUser" only when the stored mainId is positive; otherwise it
    /// requests the bare feed URL whatever idUser holds.
    /// </summary>
    public void DownLoadFeed(int idUser)
    {
        StartCoroutine(downloadFeeds(idUser, URLs.urlFeed, "Feed"));
    }

    public void DownLoadStore(int idUser)
    {
        StartCoroutine(downloadStore(idUser, URLs.urlStore));
    }

    /// <summary>
    /// Starts three downloads at once; each one fills its own RankingBH list when its reply
    /// arrives, so the order in which the lists appear is not fixed. Only the worldwide download
    /// shows the retry popup on error.
    /// </summary>
    public void DownLoadRanking(int idUser)
    {
        StartCoroutine(downloadRankingWorld(idUser, URLs.urlGetPlayerData, "RankingWorld"));
        StartCoroutine(downloadRankingAmigos(idUser, URLs.urlGetPlayerData, "RankingFriends"));
        StartCoroutine(downloadRankingArcade(idUser, URLs.urlGetPlayerData, "RankingArcade"));
    }

    /// <summary>
    /// Worldwide and online lists use the player-list URL and friends uses the player-data URL;
    /// each reply fills its own ChallengeBH list, and only the worldwide one shows the retry popup
    /// on error.
    /// </summary>
    public void DownLoadChallengeList(int idUser)
    {
        StartCoroutine(downloadChallengeWorld(idUser, URLs.urlPlayerList, "ChallengeWorld"));
        StartCoroutine(downloadChallengeFriends(idUser, URLs.urlGetPlayerData, "ChallengeFriends"));
        StartCoroutine(downloadChallengeOnline(idUser, URLs.urlPlayerList, "ChallengeOnline"));
    }

    public void DownloadEvents()
    {
        // The player id comes from the stored profile rather than from a parameter, so a player
        // must already be logged in for a meaningful path.
        StartCoroutine(downloadEvents(gm.userData.mainId, URLs.urlGetPlayerData));
    }

    public void DownloadEventDetail(int event_id)
    {
        StartCoroutine(downloadEventDetail(event_id, URLs.urlEvents));
    }

    public void DownloadEventDetailChallenge(int event_id)
    {
        // Uses the same event URL as DownloadEventDetail but asks the server to sort by coins,
        // descending, and passes the reply to the challenge view of the event.
        StartCoroutine(downloadEventDetailChallenge(event_id, URLs.urlEvents));
    }

    public void EventRegistration(int event_id, int team_id)
    {
        // The player id comes from gm.userData; on success EventBH.PersonajeObtenido is called,
        // and on error the problem is only logged.
        ViewEventRegistration ver = new ViewEventRegistration
        {
            event_id = event_id,
            team_id = team_id,
            player_id = gm.userData.mainId
        };

        StartCoroutine(eventRegistration(ver, URLs.urlEventRegistration));
    }

    public void SignUpCloud()
    {
        Debug.Log("SignClud");
        // The coroutine waits until the Facebook email and name fields are filled, then logs in
        // through the Facebook login URL.
        StartCoroutine(signUpCloud());
    }


    /**
    * El Argumento imgAvatar se lo utiliza si se crearán una cuenta y se desea guardar la imagen del avatar.
    **/
    public void SignUp(String email, String password, String username, Texture2D imgAvatar)
    {
        // The username is sent as first_name; a non-null imgAvatar is cached as the player's own
        // picture only after the server accepts the sign-up.
        CreateUserProfile cup = new CreateUserProfile
        {
            email = email,
            password = password,
            first_name = username
        };


        StartCoroutine(logInUp(URLs.urlSignUp, cup, imgAvatar));
    }

    public void LogIn(String email, String password)
    {
        // Only email and password are sent and no texture is passed, so after a successful login
        // logInUp calls the no-argument DownloadAndCacheOwnImg.
        CreateUserProfile cup = new CreateUserProfile
        {
            email = email,
            password = password
        };

        StartCoroutine(logInUp(URLs.urlLogIn, cup, null));
    }

    public void LogOut()
    {
        // logOut resets local data and restarts the app whether or not the server answers
        // successfully.
        ViewLogOut vlo = new ViewLogOut();
        vlo.player_id = gm.userData.mainId;

        StartCoroutine(logOut(URLs.urlLogOut, vlo));
    }

    private void RemoveImage()
    {
        // The cached own picture is at persistentDataPath/FriendImages/my_own_img; a missing file
        // is skipped, so calling this twice does no harm.
        string myPath = Application.persistentDataPath + "/FriendImages";
        string filePath = myPath + "/my_own_img";
        if (File.Exists(filePath))
            File.Delete(filePath);
    }

    #endregion

    #region ***** Challenge *****

    public void CreateChallenge(int bet, int challenger_id, int challenged_id, String challenge_type, bool secretChallenge, List<int> distractors, List<int> powerUp)
    {
        ViewChallenge vc = new ViewChallenge();
        vc.bet = bet;
        vc.challenger_id = challenger_id;
        vc.challenged_id = challenged_id;
        vc.challenge_type = challenge_type;
        vc.isSecretChallenge = secretChallenge;
        vc.distractores = distractors;
        vc.powerUps = powerUp;
        // Stamped with local time in "yyyy-MM-dd HH:mm:ss", a 24-hour clock with no time zone.
        // After a successful create, the distractor list passed in is cleared unless
        // challenge_type is "Amigos" or "Event", so a caller that keeps the list sees it emptied.
        vc.challenged_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        StartCoroutine(createChallenge(URLs.urlCreateChallenge, vc));
    }

    /// <summary>
    /// Same request as CreateChallenge plus the event and team ids, posted to the same URL;
    /// challenge_type still decides whether the distractors survive.
    /// </summary>
    public void CreateChallengeEvent(int bet, int challenger_id, int challenged_id, String challenge_type, bool secretChallenge, List<int> distractors, List<int> powerUp, int event_id, int team_id)
    {
        ViewChallenge vc = new ViewChallenge();
        vc.bet = bet;
        vc.challenger_id = challenger_id;
        vc.challenged_id = challenged_id;
        vc.event_id = event_id;
        vc.team_id = team_id;
        vc.challenge_type = challenge_type;
        vc.isSecretChallenge = secretChallenge;
        vc.distractores = distractors;
        vc.powerUps = powerUp;
        vc.challenged_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        StartCoroutine(createChallenge(URLs.urlCreateChallenge, vc));
    }

    public void SendResultChallenge(int challengerId, int timeScore)
    {
        // Changes gm.currentChallenge in place. createChallenge replaces that object with one
        // holding the server's challenge id; if it is null here, these assignments throw.
        gm.currentChallenge.challenger_id = challengerId;
        gm.currentChallenge.score = timeScore;
        gm.currentChallenge.scored_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        StartCoroutine(sendResultChallenge(URLs.urlSendResultChallenge, gm.currentChallenge));
    }

    public void CancelChallenge(int challengeId)
    {
        ViewCancelChallenge vcc = new ViewCancelChallenge();
        vcc.challenge_id = challengeId;
        // The current player is sent as the challenged side, with refused_at set to the local
        // time; the reply is only logged.
        vcc.challenged_id = gm.userData.mainId;
        vcc.refused_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        StartCoroutine(cancelChallenge(URLs.urlCancelChallenge, vcc));
    }
    #endregion

    #region --------@Profile -------
    public void Profile(int user_id)
    {
        // Requests <profile url>/<user_id> and passes the parsed profile to ProfileBH.
        StartCoroutine(profile(URLs.urlProfile, user_id));
    }

    public void CargaImagen(Image image, String url)
    {
        String path = "/SolnetroImages";
        // The image is cached under this folder name; a cached copy is used when present, else the
        // URL is downloaded and stored.
        StartCoroutine(DownloadOrCachingImage(image, path, url));
    }
    #endregion

    #region ***CAMPAIGN***
    public void NoticeCampaign(int idUser, int seconds)
    {
        // Posts to the base campaign URL; the id in the reply becomes gm.userData.idCampaign and
        // is saved.
        ViewCampaign vc = new ViewCampaign
        {
            player_id = idUser,
            endurance_time = seconds
        };

        StartCoroutine(noticeCampaign(URLs.urlNoticeCampaign, vc));
    }

    public void NoticeCampaign(int idUser, int idCampaign, int seconds)
    {
        ViewCampaign vc = new ViewCampaign
        {
            player_id = idUser,
            endurance_time = seconds
        };

        // Overload that appends "/idCampaign", e.g. campaign 7 posts to <campaign url>/7; the
        // reply's id still overwrites the stored campaign id.
        StartCoroutine(noticeCampaign(URLs.urlNoticeCampaign + "/" + idCampaign, vc));
    }
    #endregion

    #region ***NoticeCoins***
    public void NoticeCoins(ViewCoins vc)
    {
        // On success noticeCoins removes vc from gm.userData.viewCoins using List.Remove, so pass
        // the pending entry itself; an object that does not compare equal stays queued.
        StartCoroutine(noticeCoins(URLs.urlNoticeCoins, vc));
    }
    #endregion

    #region ***NoticeTransaction***
    public void NoticeTransaction(ViewTransaction vt)
    {
        // On success noticeTransaction removes vt from gm.userData.viewTransactions, so the
        // pending entry itself should be passed.
        StartCoroutine(noticeTransaction(URLs.urlNoticeTransaction, vt));
    }
    #endregion

    #region ***BALANCE***
    public void GetBalance(int player_id)
    {
        // The reply overwrites the local coin total and the FeedBH coin label, so FeedBH.instance
        // must exist when the reply arrives or the label assignment throws.
        StartCoroutine(getBalance(URLs.urlGetPlayerData, player_id));
    }
    #endregion

    #region ***FACEBOOK***
    public void InviteFriend(String fb_id)
    {
        // Sends the referrer's id, the friend's Facebook id and the local invite time; the reply
        // is only logged.
        ViewFacebook vfb = new ViewFacebook
        {
            player_referrer_id = gm.userData.mainId,
            friend_facebook_id = fb_id,
            invited_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
        };

        StartCoroutine(inviteFriend(URLs.urlInvite, vfb));
    }
    #endregion

    #region ***UPLOAD AVATAR***
    public void UploadAvatar(Texture2D texture)
    {
        // EncodeToPNG runs in the coroutine's first step, during this call, so the texture must be
        // readable by the CPU when UploadAvatar is called.
        StartCoroutine(uploadAvatar(URLs.urlUploadAvatar, texture));
    }

    IEnumerator uploadAvatar(string url, Texture2D avatar)
    {
        byte[] bytes = avatar.EncodeToPNG();

        print("url: " + url);

        // Multipart form with the player id as user_id and the PNG in the file_upload field named
        // avatar.png; only the error or the response code is logged.
        WWWForm form = new WWWForm();
        form.AddField("user_id", gm.userData.mainId);
        form.AddBinaryData("file_upload", bytes, "avatar.png", "image/png");

        using (UnityWebRequest w = UnityWebRequest.Post(url, form))
        {
            // With chunked transfer off, the body is sent in one piece with a Content-Length
            // header.
            w.chunkedTransfer = false;

            yield return w.SendWebRequest();

            if (w.error != null)
            {
                print("error" + w.error);
            }
            else
            {
                print("Finished Uploading Avatar: " + w.responseCode);
            }
        }
    }
    #endregion

    #endregion

    #region --------@Request  Corrutinas--------
    #region ***** Players *****

    /// <summary>
    /// Corrutina para registrar o loguear un personaje
    /// </summary>
    /// <param name="url"></param>
    /// <param name="cup"></param>
    /// <param name="imgTexture">No se utiliza este argumento si el usuario no creo una cuenta, o bien el usuario tenia una cuenta en el momento de logear</param>
    /// <returns></returns>
    IEnumerator logInUp(String url, CreateUserProfile cup, Texture2D imgTexture)
    {
        // The preloader stays up for the whole request; both outcomes reach HidePreloader below.
        MNP.ShowPreloader("Loading...", "Please wait");
        string cupJson = JsonUtility.ToJson(cup);
        print(url);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        // The profile is posted as UTF-8 JSON with a JSON content type.
        byte[] pData = Encoding.UTF8.GetBytes(cupJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;
            if (download.error == null)
            {
                Debug.Log("***pn-debug*** : logInUP");
                // The reply's id and user_token become the session; they are saved below together
                // with isLogged.
                ViewRegistro vre = JsonUtility.FromJson<ViewRegistro>(download.text);
                gm.userData.isLogged = true;
                gm.userData.mainId = vre.id;
                gm.userData.userToken = vre.user_token;

                // An avatar chosen at sign-up is cached directly; otherwise FBManager's
                // no-argument overload is used.
                if (imgTexture != null)
                {
                    FBManager.Instance.DownloadAndCacheOwnImg(imgTexture);
                }
                else
                {
                    FBManager.Instance.DownloadAndCacheOwnImg();
                }

                // Push token registration runs as its own coroutine and first waits three seconds,
                // so it does not hold back the scene change below.
                StartCoroutine(RegisterPushNotificationToken(vre.id));

            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
                // A failed login also logs out of the Facebook SDK and marks the player as logged
                // out.
                Facebook.Unity.FB.LogOut();
                gm.userData.isLogged = false;
            }

            // Saved on both outcomes, so a failed login stores isLogged false.
            PersistentUserData.SaveUserData(gm.userData);
            MNP.HidePreloader();
            if (gm.userData.isLogged)
            {
                // Only after a successful login are the pending coin transactions replayed, the
                // status set online, and ScreenManager told to load the challenge scene.
                gm.RecorreTransaccionesCoinsPendientes();
                Singleton<Cloud>.instance.SetStatus((int)STATUS.ONLINE, gm.userData.mainId);
                Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.CHALLENGE];
                Singleton<ScreenManager>.instance.chargeLoading = true;
            }
            else
            {
                OpenMessage("Error", "We could not create your profile at this time, try again.");
            }
        }
    }


    void setStatus(int idUser, string url, ViewStatus vs)
    {
        string vsJson = JsonUtility.ToJson(vs);
        print(url + "/" + idUser + "/status: " + vsJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vsJson.ToCharArray());

        // The URL is <url>/<idUser>/status. The WWW starts the post when created, but it is not
        // yielded on, so its answer and any error go unread.
        WWW download = new WWW(url + "/" + idUser + "/status", pData, headers);
    }

    #endregion

    #region ***** Challenge *****

    IEnumerator createChallenge(String url, ViewChallenge vc)
    {
        string vcJson = JsonUtility.ToJson(vc);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                // Only the reply's id is kept. currentChallenge is replaced by a new object, so
                // earlier score data on it is dropped.
                ViewRegistro vr = JsonUtility.FromJson<ViewRegistro>(download.text);
                gm.currentChallenge = new ViewChallengePlayed();
                gm.currentChallenge.challenge_id = vr.id;

                // Distractors are kept only for "Amigos" and "Event" challenges, and Clear empties
                // the caller's own list object.
                if (!(vc.challenge_type == "Amigos" || vc.challenge_type == "Event"))
                    vc.distractores.Clear();

                // The bet comes from the AjusteaPuesta input text, not from vc.bet; int.Parse
                // throws if that text is not a whole number, e.g. "" or "10.5".
                GameManager.Instance.GoToChallenge("Challenge", vc.distractores, vc.powerUps, int.Parse(AjusteaPuesta.instance.inputText.text));
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
                // The server's message is shown when the error body is JSON, else the error itself.
                // The pressed flag is reset so the challenge button can be used again.
                ViewError ve = null;
                try { ve = JsonUtility.FromJson<ViewError>(download.text); } catch (ArgumentException) { }
                AjusteaPuesta.instance.pressedChallenge = false;
                OpenErrorCreateChallenge(ve != null ? ve.message : download.error);
            }
        }
    }

    private void OpenErrorCreateChallenge(string mensaje)
    {
        // Popup for a failed challenge creation; the Ok action and the dismiss listener only log.
        MNPopup popup = new MNPopup("Oops!", mensaje);

        popup.AddAction("Ok", () =>
        {
            Debug.Log("Ok action callback");
        });

        popup.AddDismissListener(() =>
        {
            Debug.Log("dismiss listener");
        });

        popup.Show();
    }

    IEnumerator sendResultChallenge(String url, ViewChallengePlayed vcp)
    {
        string vcJson = JsonUtility.ToJson(vcp);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;
            if (download.error == null)
            {
                print(download.text + "***************");
                // The parsed result replaces GamePlayBH's viewChallengeResult, and its coins are
                // added to the local total, e.g. 120 stored plus 30 won gives 150, which is then
                // saved.
                GamePlayBH.instance.viewChallengeResult = JsonUtility.FromJson<ViewChallengeResult>(download.text);
                gm.userData.coinsAcumulated += GamePlayBH.instance.viewChallengeResult.coins;
                PersistentUserData.SaveUserData(gm.userData);
            }
            else
            {
                // On error only msg is set on the existing result object, so viewChallengeResult
                // must already be non-null here.
                GamePlayBH.instance.viewChallengeResult.msg = download.error;
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }

    IEnumerator sendResultChallenge_(String url, ViewChallengePlayed vcp)
    {
        string vcJson = JsonUtility.ToJson(vcp);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body = Encoding.UTF8.GetBytes(vcJson);
        headers.Add("Content-Type", "application/json");
        headers.Add("X-HTTP-Method-Override", "PUT");

        using (WWW download = new WWW(url, body, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                GamePlayBH.instance.viewChallengeResult = JsonUtility.FromJson<ViewChallengeResult>(download.text);
                gm.userData.coinsAcumulated += GamePlayBH.instance.viewChallengeResult.coins;
                PersistentUserData.SaveUserData(gm.userData);
            }
            else
            {
                GamePlayBH.instance.viewChallengeResult.msg = download.error;
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }

    IEnumerator cancelChallenge(String url, ViewCancelChallenge vcc)
    {
        string vcJson = JsonUtility.ToJson(vcc);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                // Both outcomes are only logged; nothing local changes.
                print(download.text + "***************");
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** NoticeCampaign *****
    IEnumerator noticeCampaign(String url, ViewCampaign vc)
    {
        string vcJson = JsonUtility.ToJson(vc);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                // The created id is stored even if a campaign id was already saved.
                ViewCampaignCreated vcc = JsonUtility.FromJson<ViewCampaignCreated>(download.text);
                gm.userData.idCampaign = vcc.id;
                PersistentUserData.SaveUserData(gm.userData);

            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** noticeCoins *****
    IEnumerator noticeCoins(String url, ViewCoins vc)
    {
        string vcJson = JsonUtility.ToJson(vc);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                ViewCoinsCreated vcc = JsonUtility.FromJson<ViewCoinsCreated>(download.text);
                // The reply's campaign id is used only when none is stored, with 0 meaning none.
                if (gm.userData.idCampaign == 0)
                    gm.userData.idCampaign = vcc.idCampaign;

                // Because of the count check, the server balance replaces the local coin total
                // only when the last pending entry is confirmed. With 3 pending entries, the first
                // two replies leave coinsAcumulated unchanged and the third sets it to
                // balance.current_coins.
                gm.userData.viewCoins.Remove(vc);
                if (gm.userData.viewCoins.Count == 0)
                    gm.userData.coinsAcumulated = vcc.balance.current_coins;

                PersistentUserData.SaveUserData(gm.userData);
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** noticeTransaction *****
    IEnumerator noticeTransaction(String url, ViewTransaction vt)
    {
        string vcJson = JsonUtility.ToJson(vt);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                ViewTransactionCreated vtc = JsonUtility.FromJson<ViewTransactionCreated>(download.text);

                // The parsed reply is not read; success only drops vt from the pending list and
                // saves.
                gm.userData.viewTransactions.Remove(vt);
                PersistentUserData.SaveUserData(gm.userData);
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** InviteFriend *****
    IEnumerator inviteFriend(String url, ViewFacebook vfb)
    {
        string vcJson = JsonUtility.ToJson(vfb);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                // Both outcomes of the invite are only logged.
                print(download.text + "***************");
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** LogOut *****
    IEnumerator logOut(String url, ViewLogOut vlo)
    {
        string vcJson = JsonUtility.ToJson(vlo);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;
            if (download.error == null)
            {
                // Printing the reply assumes a non-null text on success.
                Debug.Log(download.text.ToString());
                if (Facebook.Unity.FB.IsLoggedIn)
                    Facebook.Unity.FB.LogOut();

                // Saving a new UserData overwrites the stored profile, including the id, token and
                // pending coin and purchase queues; only the device's push token is kept.
                UserData newUserData = new UserData();
                // A fresh UserData is saved in place of the old one, carrying over only the push
                // token.
                newUserData.tokenFirebase = gm.userData.tokenFirebase;
                PersistentUserData.SaveUserData(newUserData);
                // The cached own picture and FBManager's in-memory picture and texture are
                // cleared, so the next account does not show the previous avatar.
                RemoveImage();
                FBManager.Instance.profilePic = null;
                FBManager.Instance.imgTexture = null;

                Destroy(GameObject.Find("Loading"));
                // Before the restart, the object named "Loading" is looked up by name and
                // destroyed.
                ControlScenes.instance.RestartApp();
            }
            else
            {
                // The error path repeats the reset done on success, so local logout and the
                // restart do not depend on the server's answer.
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());

                if (Facebook.Unity.FB.IsLoggedIn)
                    Facebook.Unity.FB.LogOut();

                UserData newUserData = new UserData();
                newUserData.tokenFirebase = gm.userData.tokenFirebase;
                PersistentUserData.SaveUserData(newUserData);
                RemoveImage();
                FBManager.Instance.profilePic = null;
                FBManager.Instance.imgTexture = null;

                Destroy(GameObject.Find("Loading"));
                ControlScenes.instance.RestartApp();
            }
        }
    }
    #endregion

    #region ***** Event registration *****
    IEnumerator eventRegistration(ViewEventRegistration ver, string url)
    {
        string vcJson = JsonUtility.ToJson(ver);
        print(url + ": " + vcJson);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.ASCII.GetBytes(vcJson.ToCharArray());

        using (WWW download = new WWW(url, pData, headers))
        {
            yield return download;

            if (download.error == null)
            {
                print(download.text + "***************");
                EventBH.instance.PersonajeObtenido();
            }
            else
            {
                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
            }
        }
    }
    #endregion

    #region ***** downloadFeeds *****
    IEnumerator downloadFeeds(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        // This checks the stored mainId, not idUser: with mainId 0 the bare URL is used even when
        // idUser is set.
        if (gm.userData.mainId > 0)
            url = url + "/" + idUser;

        print(url);
        using (WWW download = new WWW(url))
        {
            yield return download;
            // Only a successful reply builds the feed; an error reply shows the no-connection view.
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewCards feeds = JsonUtility.FromJson<ViewCards>(download.text);
                FeedBH.instance.ArmaFeed(feeds);
            }
            // A successful but empty body matches neither branch, so the feed is left unbuilt and
            // no message is shown.
            if (download.error != null)
            {
                print(download.error);
                FeedBH.instance.ArmaFeedNoConnection();
            }
        }
    }

    #endregion

    #region ***** downloadRankings *****
    IEnumerator downloadRankingWorld(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        // Path is <player url>/<idUser>/ranking/worldwide, e.g. …/42/ranking/worldwide.
        print(url + "/" + idUser + "/ranking/worldwide");
        using (WWW download = new WWW(url + "/" + idUser + "/ranking/worldwide"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewRanking viewRanking = JsonUtility.FromJson<ViewRanking>(download.text);
                RankingBH.instance.ArmaRankingWorld(viewRanking);
            }
            // On error the popup's "Try again" button reloads the Feed scene.
            if (download.error != null)
            {
                OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try again", Settings.listLevels[SCENES.FEED]);
                print(download.error);
            }
        }
    }

    IEnumerator downloadRankingAmigos(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + idUser + "/ranking/friends");
        using (WWW download = new WWW(url + "/" + idUser + "/ranking/friends"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewRanking viewRanking = JsonUtility.FromJson<ViewRanking>(download.text);
                RankingBH.instance.ArmaRankingFriends(viewRanking);
            }
            // Only the worldwide ranking shows a popup; errors here are only printed.
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }

    IEnumerator downloadRankingArcade(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + idUser + "/ranking/arcade");
        using (WWW download = new WWW(url + "/" + idUser + "/ranking/arcade"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewRanking viewRanking = JsonUtility.FromJson<ViewRanking>(download.text);
                RankingBH.instance.ArmaRankingArcade(viewRanking);
            }
            // Arcade errors are only printed.
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }
    #endregion

    #region ***** downloadChallengeList *****
    IEnumerator downloadChallengeWorld(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        // Path is <player-list url>/<idUser>/worldwide; the reply is parsed as a ViewRanking.
        print(url + "/" + idUser + "/worldwide");
        using (WWW download = new WWW(url + "/" + idUser + "/worldwide"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewRanking viewRanking = JsonUtility.FromJson<ViewRanking>(download.text);
                ChallengeBH.instance.ArmaChallengeWorld(viewRanking);
            }
            if (download.error != null)
            {
                // On error the popup's button reloads the Feed scene, as for the worldwide
                // ranking.
                OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try again", Settings.listLevels[SCENES.FEED]);
                print(download.error);
            }
        }
    }

    IEnumerator downloadChallengeFriends(int idUser, string url, string type)
    {
        if (gm == null)
             yield return null;

        print(url + "/" + idUser + "/friends");
        using (WWW download = new WWW(url + "/" + idUser + "/friends"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                // The friends list is parsed as Friends, unlike the other two challenge lists,
                // which use ViewRanking.
                Friends viewListFriends = JsonUtility.FromJson<Friends>(download.text);
                ChallengeBH.instance.ArmaChallengeFriends(viewListFriends);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }

    IEnumerator downloadChallengeOnline(int idUser, string url, string type)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + idUser + "/online");
        // Path is <player-list url>/<idUser>/online; errors are only printed.
        using (WWW download = new WWW(url + "/" + idUser + "/online"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewRanking viewRanking = JsonUtility.FromJson<ViewRanking>(download.text);
                ChallengeBH.instance.ArmaChallengeOnline(viewRanking);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }
    #endregion

    #region ***** downloadStore *****
    IEnumerator downloadStore(int idUser, string url)
    {
        if (gm == null)
            yield return null;

        print(url);
        // The store URL is fixed; idUser is not added to it.
        using (WWW download = new WWW(url))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "**********************");
                ViewStore viewStore = JsonUtility.FromJson<ViewStore>(download.text);
                StoreBH.instance.ArmaStore(viewStore);
            }
            if (download.error != null)
            {
                // A store download error shows the same retry popup, which reloads the Feed scene.
                OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try again", Settings.listLevels[SCENES.FEED]);
                print(download.error);
            }
        }
    }

    #endregion

    #region ***** EVENTS *****
    IEnumerator downloadEvents(int idUser, string url)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + idUser + "/events");
        // Path is <player url>/<idUser>/events; the parsed list goes to EventBH.
        using (WWW download = new WWW(url + "/" + idUser + "/events"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "**********************");
                ViewEvents viewEvents = JsonUtility.FromJson<ViewEvents>(download.text);
                EventBH.instance.ArmaEvents(viewEvents);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }

    #endregion

    #region ***** EVENT Detail *****
    IEnumerator downloadEventDetail(int event_id, string url)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + event_id);
        // Path is <events url>/<event_id>; errors are only printed.
        using (WWW download = new WWW(url + "/" + event_id))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "**********************");
                ViewEventDetail viewEventsDetail = JsonUtility.FromJson<ViewEventDetail>(download.text);
                EventBH.instance.ArmaEventDetail(viewEventsDetail);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }

    IEnumerator downloadEventDetailChallenge(int event_id, string url)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + event_id + "?sortBy=coins&sortDirection=desc");
        // The sort query follows the id, e.g. event 5 gives <events
        // url>/5?sortBy=coins&sortDirection=desc.
        using (WWW download = new WWW(url + "/" + event_id + "?sortBy=coins&sortDirection=desc"))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "**********************");
                ViewEventDetail viewEventsDetail = JsonUtility.FromJson<ViewEventDetail>(download.text);
                EventBH.instance.ArmaEventDetailChallenge(viewEventsDetail);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }
    #endregion

    #region ***** Profile *****
    IEnumerator profile(string url, int id)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + id);
        // Path is <profile url>/<id>; a successful but empty body is ignored.
        using (WWW download = new WWW(url + "/" + id))
        {
            yield return download;
            if (download.error == null && download.text != null && download.text.Length > 0)
            {
                print(download.text + "*******************************");
                ViewProfile viewProfile = JsonUtility.FromJson<ViewProfile>(download.text);
                ProfileBH.instance.ArmaProfile(viewProfile);
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }
    #endregion

    #region ***** Balance *****
    IEnumerator getBalance(string url, int idUser)
    {
        if (gm == null)
            yield return null;

        print(url + "/" + idUser + "/balance");
        // Path is <player url>/<idUser>/balance.
        using (WWW download = new WWW(url + "/" + idUser + "/balance"))
        {
            yield return download;
            // Only a successful answer is parsed as a balance; it overwrites the local coin total
            // and the Feed's coin label.
            if (download.error == null && !string.IsNullOrEmpty(download.text))
            {
                print(download.text + "*******************************");
                Balance balance = JsonUtility.FromJson<Balance>(download.text);
                gm.userData.coinsAcumulated = balance.current_coins;
                PersistentUserData.SaveUserData(gm.userData);
                FeedBH.instance.coins.text = balance.current_coins.ToString();
            }
            if (download.error != null)
            {
                print(download.error);
            }
        }
    }
    #endregion

    #region ***** signUpCloud  *****
    IEnumerator signUpCloud()
    {
        // Polls once per frame until the Facebook email and names are non-null; if one never
        // arrives, the coroutine keeps waiting. An empty email passes this wait but is not copied
        // below.
        while (gm.userData.email == null)
            yield return null;

        while (gm.userData.fbUserName == null)
            yield return null;

        while (gm.userData.fbLastName == null)
            yield return null;

        Debug.Log("***pn-debug*** : SignUpClud");

        CreateUserProfile cup = new CreateUserProfile();
        cup.access_token = gm.userData.fbAccessToken;
        // An empty email leaves cup.email unset, so only the Facebook id and names identify the
        // player.
        if (gm.userData.email != string.Empty)
            cup.email = gm.userData.email;
        cup.facebook_id = gm.userData.fbUserid;
        cup.first_name = gm.userData.fbUserName;
        cup.last_name = gm.userData.fbLastName;
        // Random user name made from a GUID with dashes turned into underscores: 36 characters
        // with 4 underscores.
        cup.user_name = System.Guid.NewGuid().ToString().Replace('-', '_').Trim();

        // userData is saved before the request; logInUp saves it again once the session is known.
        PersistentUserData.SaveUserData(gm.userData);
        Debug.Log("CUP object: " + cup.ToString());

        StartCoroutine(logInUp(URLs.urlFBLogIn, cup, null));
    }
    #endregion

    #region ***** CargaImagen *****
    IEnumerator cargaImagen(Image image, String url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;

            image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
        }
    }
    #endregion
    #endregion

    #region --------@UI Methods--------
    private void OpenMessage(string title, string body)
    {
        // General popup with one Ok button; the button and the dismiss listener only log.
        MNPopup popup = new MNPopup(title, body);

        popup.AddAction("Ok", () =>
        {
            Debug.Log("Ok action callback");
        });

        popup.AddDismissListener(() =>
        {
            Debug.Log("dismiss listener");
        });

        popup.Show();
    }

    private void OpenNoConnectionMSG(string title, string body, string buttonText, string scene)
    {
        MNPopup popup = new MNPopup(title, body);

        // Only pressing the button reloads the given scene; dismissing the popup only logs.
        popup.AddAction(buttonText, () =>
        {
            Debug.Log("Ok action callback");
            ControlScenes.instance.ReloadScene(scene);
        });

        popup.AddDismissListener(() =>
        {
            Debug.Log("dismiss listener");
        });

        popup.Show();
    }
    #endregion

    #region ----- Push Notification -----

    public void OnApplicationPause(bool pause)
    {
        // Unity calls this with true on pause and false on resume; the status is changed only
        // while a positive player id is stored.
        if (gm.userData.mainId > 0)
        {
            if (pause)
            {
                Singleton<Cloud>.instance.SetStatus((int)STATUS.OFFLINE, gm.userData.mainId);
            }
            else
            {
                Singleton<Cloud>.instance.SetStatus((int)STATUS.ONLINE, gm.userData.mainId);
            }

        }
    }

    IEnumerator RegisterPushNotificationToken(int mainId)
    {

        TokenFirebase tokenFireBase = new TokenFirebase();
        tokenFireBase.player_id = mainId;

        // Waits three seconds before reading the stored push token; if it is still null,
        // registration is dropped for this login.
        yield return new WaitForSeconds(3.0f);

        if (gm.userData.tokenFirebase == null)
        {
            Debug.Log("It can't get a token");
            yield break;
        }


        tokenFireBase.token = gm.userData.tokenFirebase;
        tokenFireBase.app_name = "Solnetro Challenge";
        // Country is filled with the name of the system language enum, e.g. "Spanish"; osversion
        // below gets the device model string.
        tokenFireBase.country = string.Empty + Application.systemLanguage + string.Empty;
        tokenFireBase.os = SystemInfo.operatingSystem;
        tokenFireBase.osversion = SystemInfo.deviceModel;

        string tokenJson = JsonUtility.ToJson(tokenFireBase);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        byte[] pData = Encoding.UTF8.GetBytes(tokenJson.ToCharArray());

        using (WWW download = new WWW(URLs.urlPNRegister, pData, headers))
        {
            yield return download;
            if (download.error == null)
            {
                TokenFirebase TokenRegister = JsonUtility.FromJson<TokenFirebase>(download.text);
                string newToken = TokenRegister.token;

                // The token returned by the server replaces the stored one and is saved; on error
                // the stored token is set to null without saving.
                gm.userData.tokenFirebase = newToken;
                yield return newToken;
                PersistentUserData.SaveUserData(gm.userData);
            }
            else
            {

                Debug.Log("Error: " + download.error.ToString());
                Debug.Log("download: " + download.text.ToString());
                gm.userData.tokenFirebase = null;
            }
        }
    }

    /// <summary>
    /// Firebase messages and notification-finished events are both wired to the push queue; both
    /// handlers are removed when this Cloud is destroyed.
    /// </summary>
    void Start()
    {
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
        ActivateNotification.handlerFinished += FinishShowPush;
    }

    void OnDestroy()
    {
        Firebase.Messaging.FirebaseMessaging.MessageReceived -= OnMessageReceived;
        ActivateNotification.handlerFinished -= FinishShowPush;
        goPushEnable = false;
    }

    public void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        // Only messages with a data payload are handled. The "msg" entry is queued when present
        // and non-empty, and ActivateMessagePush runs either way, so it may find nothing new.
        if (e.Message.Data.Count > 0)
        {
            var notificationMsg = string.Empty;
            e.Message.Data.TryGetValue("msg", out notificationMsg);

            if (notificationMsg != null && notificationMsg.Length > 0)
                queueMsj.Enqueue(notificationMsg);

            ActivateMessagePush();
        }
    }

    /// <summary>
    /// Shows the next queued message when no banner is on screen; while one is, the message waits
    /// in the queue for FinishShowPush, so all messages share one banner. The flag is static, but
    /// goPush belongs to the instance.
    /// </summary>
    public void ActivateMessagePush()
    {
        if (queueMsj.Count > 0)
        {
            if (!goPushEnable)
            {
                goPushEnable = true;
                // GetComponentInParent checks the object's own components first, so both calls
                // give this object's Transform and the banner becomes a child of it.
                goPush = Instantiate(pushPrefab, GetComponentInParent<Transform>().GetComponentInParent<Transform>());
                goPush.GetComponent<ActivateNotification>().SetText(queueMsj.Dequeue());
            }
        }
    }

    public void FinishShowPush(ActivateNotification activeNoty)
    {
        // Called when the banner finishes. The same banner takes the next text, so three queued
        // messages show in order on one banner, which is then destroyed and the flag reset.
        if (queueMsj.Count > 0)
        {
            activeNoty.SetText(queueMsj.Dequeue());
        }
        else
        {
            Destroy(goPush);
            goPushEnable = false;
            goPush = null;
        }
    }

    public void TestingMessages()
    {
        queueMsj.Enqueue("hola");
        queueMsj.Enqueue("como");
        queueMsj.Enqueue("estas");
        ActivateMessagePush();
    }

    #endregion

    #region+++++ LoadImages +++++

    public IEnumerator DownloadOrCachingImage(Image img, String path, String url)
    {
        //Saco Hash del nombre del archivo para guardarlo
        using (MD5 md5Hash = MD5.Create())
        {
            // The cache file name is derived from an MD5 hash of the URL, so the same URL always
            // maps to the same file in path.
            string hashName = EncryptMD5.GetMd5Hash(md5Hash, url);
            Texture2D imgTexture = PersistentFiles.LoadImage(path, hashName);

            // A cached copy wins and ends the coroutine; nothing expires it, so a changed image at
            // the same URL keeps showing the stored version.
            if (imgTexture != null)
            {
                // A Vector2.zero pivot places the sprite's pivot at its bottom-left corner.
                img.sprite = Sprite.Create(imgTexture, new Rect(0, 0, imgTexture.width, imgTexture.height), Vector2.zero);
                yield break;
            }

            //Si no la tengo la descargo de internet;

            using (WWW www = new WWW(url))
            {
                yield return www;

                // A downloaded texture is saved with its width and height before it is shown; on
                // error the Image keeps its current sprite.
                if (www.error == null)
                {
                    InfoImage infoImage = new InfoImage { width = www.texture.width, height = www.texture.height };
                    PersistentFiles.PersistImage(www.texture, path, hashName, infoImage);
                    img.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
                }
                else
                {
                    Debug.Log("Error");
                    yield break;
                }
            }
        }
    }
    #endregion
}
