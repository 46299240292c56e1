/*
 * Drives the challenge ranking screen. It shows the user's coins and profile images, requests the
 * challenge list from the Cloud singleton, and fills three scroll views (world, friends, online)
 * when the Arma methods receive ranking data. Tab buttons switch which scroll view, container and
 * tab graphics are visible. Update watches for a single-finger downward swipe while the visible
 * list is at its top or short, then clears all three lists and requests the data again. A
 * preloader is shown during each request and hidden by ArmaChallengeWorld or by a five-second
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using System.Security.Cryptography;

public class ChallengeBH : Singleton<ChallengeBH>
{
    public GameObject ajusteApuesta;
    public GameObject ivitedScreen;
    public GameObject cvScroll;
    public GameObject cvInvited;
    public GameObject friendsOn;
    public GameObject friendsOff;
    public GameObject worldOn;
    public GameObject worldOff;
    public GameObject onlineOn;
    public GameObject onlineOff;
    public GameObject svWorld;
    public GameObject svFriends;
    public GameObject svOnline;
    public GameObject containerWorld;
    public GameObject containerFriends;
    public GameObject containerOnline;
    public GameObject puesto;
    public GameObject inviteAllObject;
    public GameObject nonInvited;
    public GameObject invited;
    public TextMeshProUGUI coins;
    public TextMeshProUGUI coinsInfo;
    public Image profileImage;
    public Image profileImageInfo;

    /// <summary>
    /// Set when a pull-down refresh starts and cleared only in ArmaChallengeWorld; while it is
    /// true, touches are ignored.
    /// </summary>
    bool updatingChallenge;


    Vector3 fp;   // First touch position
    Vector3 lp;   // Last touch position
    float dragDistance;  // Minimum distance for a swipe to be registered

    GameManager gm;

    void Awake()
    {
        // Cached so Start and Update can read the user's main id when requesting the list.
        gm = GameManager.Instance;
    }

    void Start()
    {
        coins.text = coinsInfo.text = GameManager.Instance.userData.coinsAcumulated.ToString();

        FBManager.Instance.loadImgUser(profileImage);
        FBManager.Instance.loadImgUser(profileImageInfo);

        // Integer arithmetic truncates: a 1001-pixel-high screen gives 40040 / 100 = 400 pixels.
        // The same threshold also applies to horizontal movement.
        dragDistance = Screen.height * 40 / 100; //dragDistance is 40% height of the screen

        // Starts the first load. The preloader then stays until ArmaChallengeWorld runs or the
        // timer below fires.
        Singleton<Cloud>.instance.DownLoadChallengeList(gm.userData.mainId);
        MNP.ShowPreloader("Loading challenge list", "Please wait...");
        Invoke("OnPreloaderTimeOut", 5f);
    }

    void Update()
    {
            // Swipes are tracked only when an active scroll view is at its top (normalized
            // position 1) or holds ten or fewer entries. A drag in the middle of a long list
            // therefore scrolls it and never triggers a refresh. Hidden views are skipped by the
            // activeSelf test.
            if ((svWorld.activeSelf && (svWorld.GetComponent<ScrollRect>().verticalNormalizedPosition >= 1 || svWorld.transform.Find("Viewport").Find("Content").childCount <= 10)) ||
            (svFriends.activeSelf && (svFriends.GetComponent<ScrollRect>().verticalNormalizedPosition >= 1 || svFriends.transform.Find("Viewport").Find("Content").childCount <= 10)) ||
            (svOnline.activeSelf && (svOnline.GetComponent<ScrollRect>().verticalNormalizedPosition >= 1 || svOnline.transform.Find("Viewport").Find("Content").childCount <= 10)))
        {
            var touches = new List<Touch>(InputHelper.GetTouches());

            // Multi-finger gestures are ignored, as is any touch while a refresh is pending.
            if (touches.Count == 1 && !updatingChallenge)
            {
                Touch touch = touches[0];

                // Both positions start at the touch point, so a touch without movement measures
                // zero.
                if (touch.phase == TouchPhase.Began)
                {
                    fp = touch.position;
                    lp = touch.position;
                }

                else if (touch.phase == TouchPhase.Moved)
                {
                    lp = touch.position;
                }

                else if (touch.phase == TouchPhase.Ended)
                {
                    lp = touch.position;

                    // A gesture counts as a swipe only if it passes dragDistance on either axis.
                    // For example, on a 1000-pixel screen a 300-pixel drag is treated as a tap.
                    if (Mathf.Abs(lp.x - fp.x) > dragDistance || Mathf.Abs(lp.y - fp.y) > dragDistance)
                    {
                        //It's a drag
                        //check if the drag is vertical or horizontal
                        if (Mathf.Abs(lp.x - fp.x) > Mathf.Abs(lp.y - fp.y))
                        {   //If the horizontal movement is greater than the vertical movement...
                            if (lp.x > fp.x)  //If the movement was to the right)
                            {   //Right swipe
                                Debug.Log("Right Swipe");
                            }
                            else
                            {   //Left swipe
                                Debug.Log("Left Swipe");
                            }
                        }
                        else
                        {   //the vertical movement is greater than the horizontal movement
                            // Screen y grows upward, so a smaller end y means the finger moved
                            // down.
                            if (lp.y > fp.y)  //If the movement was up
                            {   //Up swipe
                                Debug.Log("Up Swipe");
                            }
                            else
                            {   //Down swipe
                                Debug.Log("Down Swipe");
                                // Set first so later touches are ignored until the world list is
                                // rebuilt.
                                updatingChallenge = true;
                                // Empties all three lists, not only the visible one, so rebuilt
                                // entries are not appended after the old ones.
                                foreach (Transform trans in svWorld.transform.Find("Viewport").Find("Content"))
                                    GameObject.Destroy(trans.gameObject);

                                foreach (Transform trans in svFriends.transform.Find("Viewport").Find("Content"))
                                    GameObject.Destroy(trans.gameObject);

                                foreach (Transform trans in svOnline.transform.Find("Viewport").Find("Content"))
                                    GameObject.Destroy(trans.gameObject);

                                Singleton<Cloud>.instance.DownLoadChallengeList(gm.userData.mainId);
                                MNP.ShowPreloader("Loading challenge list", "Please wait...");
                                Invoke("OnPreloaderTimeOut", 5f);
                            }
                        }
                    }
                    else
                    {   //It's a tap as the drag distance is less than 40% of the screen height
                        Debug.Log("Tap");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the preloader after five seconds even if no list has arrived. If ArmaChallengeWorld
    /// already hid it, this repeats the hide.
    /// </summary>
    void OnPreloaderTimeOut()
    {
        MNP.HidePreloader();
    }

    /// <summary>
    /// Each tab button activates its own on graphic, scroll view and container and hides the other
    /// two, with the off graphics set the opposite way.
    /// </summary>
    public void ButtonFriends()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        friendsOn.SetActive(true);
        worldOn.SetActive(false);
        onlineOn.SetActive(false);
        friendsOff.SetActive(false);
        worldOff.SetActive(true);
        onlineOff.SetActive(true);
        svFriends.SetActive(true);
        svWorld.SetActive(false);
        svOnline.SetActive(false);
        containerFriends.SetActive(true);
        containerWorld.SetActive(false);
        containerOnline.SetActive(false);
    }
    public void ButtonWorld()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        friendsOn.SetActive(false);
        worldOn.SetActive(true);
        onlineOn.SetActive(false);
        friendsOff.SetActive(true);
        worldOff.SetActive(false);
        onlineOff.SetActive(true);
        svWorld.SetActive(true);
        svFriends.SetActive(false);
        svOnline.SetActive(false);
        containerWorld.SetActive(true);
        containerFriends.SetActive(false);
        containerOnline.SetActive(false);
    }
    public void ButtonOnline()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        friendsOn.SetActive(false);
        worldOn.SetActive(false);
        onlineOn.SetActive(true);
        friendsOff.SetActive(true);
        worldOff.SetActive(true);
        onlineOff.SetActive(false);
        svOnline.SetActive(true);
        svWorld.SetActive(false);
        svFriends.SetActive(false);
        containerOnline.SetActive(true);
        containerWorld.SetActive(false);
        containerFriends.SetActive(false);
    }
    /// <summary>
    /// Adds one entry per ranking row. This is the only builder that clears updatingChallenge and
    /// hides the preloader, so a refresh counts as finished when world data arrives.
    /// </summary>
    public void ArmaChallengeWorld (ViewRanking vc)
    {
        foreach(InfoRanking sd in vc.info)
        {
            ControlButtons storeItem = Instantiate(puesto, svWorld.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            ArmaRegistro(storeItem, sd);
        }
        updatingChallenge = false;
        MNP.HidePreloader();
    }
    public void ArmaChallengeFriends(Friends vc)
    {
        ControlButtons inviteAll = null;
        // The invite-all entry is created only when there are uninvited friends. The loop below
        // adds to its facebookIDs only when that count is above zero, so inviteAll is always set
        // by the time it is used.
        if(vc.non_invited_friends_info.Count > 0)
        {
            inviteAll = Instantiate(inviteAllObject, svFriends.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            // Reward per friend times friend count; for example, 50 coins and 3 friends show 150.
            inviteAll.coinsToWin.text = "Get             " + vc.reward_coins * vc.non_invited_friends_info.Count + " for inviting all your friends";
            inviteAll.nonInvitedFriends = vc.non_invited_friends_info;
            inviteAll.facebookIDs = new List<FacebookIDs>();
        }
           
        // Entries are added in this order: invite-all, uninvited, invited, then existing friends.
        // Each uninvited friend's Facebook id is also collected for the invite-all entry.
        foreach (InfoRanking nis in vc.non_invited_friends_info)
        {
            ControlButtons storeItem = Instantiate(nonInvited, svFriends.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            FacebookIDs fb = new FacebookIDs();
            fb.id_facebook = nis.facebook_id;
            inviteAll.facebookIDs.Add(fb);
            ArmaRegistroNonFriend(storeItem, nis);
        }

        foreach (InfoRanking iis in vc.invited_friends_info)
        {
            ControlButtons storeItem = Instantiate(invited, svFriends.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            ArmaRegistroNonFriend(storeItem, iis);
        }

        foreach (InfoRanking fc in vc.friends_info)
        {
            ControlButtons storeItem = Instantiate(puesto, svFriends.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            ArmaRegistro(storeItem, fc);
        }
    }
    public void ArmaChallengeOnline(ViewRanking vc)
    {
        foreach (InfoRanking sd in vc.info)
        {
            ControlButtons storeItem = Instantiate(puesto, svOnline.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();
            ArmaRegistro(storeItem, sd);
        }
    }

    public void HideInvited()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        cvInvited.SetActive(false);
        cvScroll.SetActive(true);
        ivitedScreen.SetActive(false);
    }

    void ArmaRegistro(ControlButtons storeItem, InfoRanking card)
    {
        storeItem.cName.text = card.name;
        storeItem.coins.text = card.coins.ToString();
        storeItem.amount = card.coins;
        storeItem.transit_coins = card.transit_coins;
        storeItem.badge_id = card.badge_id;
        // badge_id is one-based: 1 selects rankingBadge[0]. A value of 0 or less clears the sprite
        // and hides the badge.
        storeItem.badge.sprite = storeItem.badge_id > 0 ? storeItem.rankingBadge[storeItem.badge_id - 1] : null;
        storeItem.badge.gameObject.SetActive(storeItem.badge_id > 0);
        storeItem.user_id = card.user_id;
        // Type 1 picks the first logged-in sprite; any other value picks the second.
        storeItem.logedIn.sprite = card.type == 1 ? storeItem.challengeLogedIn[0] : storeItem.challengeLogedIn[1];
        Singleton<Cloud>.instance.CargaImagen(storeItem.img_src, card.img_src);
    }

    /// <summary>
    /// Fills invite entries with name, Facebook id and picture only, and hides the logged-in
    /// indicator.
    /// </summary>
    void ArmaRegistroNonFriend(ControlButtons storeItem, InfoRanking card)
    {
        storeItem.cName.text = card.name;
        storeItem.fb_id = card.facebook_id;
        storeItem.logedIn.gameObject.SetActive(false);
        Singleton<Cloud>.instance.CargaImagen(storeItem.img_src, card.img_src);
    }

    void OnDestroy()
    {
        // Stops coroutines started on this component when the screen is destroyed.
        StopAllCoroutines();
    }
}
