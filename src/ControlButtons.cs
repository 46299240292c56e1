/*
 * Backs one UI row or card. Whatever builds the row fills in the public fields, and buttons call
 * the public methods. Challenge and event methods register this instance as
 * GameManager.Instance.currentControl. They then open a bet panel and point the shared
 * AjusteaPuesta at the input field and slider of whichever container is active. Purchase methods
 * either hand a ViewCharacter to Purchaser or first spend stored coins. FeedAction dispatches on
 * an action id. ShowAd rewards coins after a finished rewarded video.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Advertisements;

public class ControlButtons : MonoBehaviour
{
    public Sprite[] rankingArrow;
    public Sprite[] rankingBadge;
    public Sprite[] challengeLogedIn;
    [Header("Ranking")]
    public Image arrow;
    public Image badge;
    public Image logedIn;
    public Transform parentEmoji;
    public Image background;
    public TextMeshProUGUI title1;
    public TextMeshProUGUI title2;
    public TextMeshProUGUI description;
    public Image img_src;
    public TextMeshProUGUI life_time;
    public int nAnimation;
    //CHALLENGE
    public Image challenger_img;
    public TextMeshProUGUI challenger_name;
    public TextMeshProUGUI challenge_coins;
    public TextMeshProUGUI bet;
    public Image challenged_img;
    public TextMeshProUGUI challenged_name;
    public TextMeshProUGUI coins;
    public Image quitter_img;
    public TextMeshProUGUI quitter_name;
    //RANKING
    public TextMeshProUGUI cName;
    public TextMeshProUGUI position;
    public int badge_id;
    public TextMeshProUGUI last_position_dif;
    //CHALLENGE
    public TextMeshProUGUI hours;
    /// <summary>
    /// This is the id GoToProfile hands to GameManager as the profile to open.
    /// </summary>
    public int user_id;

    [Header("InviteFriends")]
    public string fb_id;

    [Header("Invite faster challenge")]
    public TextMeshProUGUI coinsToWin;
    /// <summary>
    /// InviteAll reads this list.
    /// </summary>
    public List<InfoRanking> nonInvitedFriends;

    [Header("FeedAction")]
    public List<Actions> idAction;

    [Header("Invite friend feed")]
    public ChallengeInfo challengeInfo;
    /// <summary>
    /// Case 9 of FeedAction invites every entry through Cloud.
    /// </summary>
    public List<FacebookIDs> facebookIDs;

    [Header("Invite friends feed")]
    public string id_facebook;

    [Header("Invite to event")]
    public int event_id;

    [Header("IAP")]
    public int betSecretChallenge;
    public TextMeshProUGUI textSignoPurple;
    public TextMeshProUGUI textSignoWhite;
    public TextMeshProUGUI textPricePurple;
    public TextMeshProUGUI textPriceWhite;
    /// <summary>
    /// This goes to Purchaser for real-money purchases; PurchaseProductCoins passes null in its
    /// place.
    /// </summary>
    public string idProduct;
    public bool consumable;
    /// <summary>
    /// This is the coin count bought by PurchaseCoins and the coin price charged by
    /// PurchaseProductCoins.
    /// </summary>
    public int amount;
    public int transit_coins;
    /// <summary>
    /// urlBundle, prefabName, textureName and idCharacter become the url, nameCharacter,
    /// nameUniform and id of the ViewCharacter that is bought.
    /// </summary>
    public string urlBundle;
    public string prefabName;
    public string textureName;
    public int idCharacter;
    public int product_id;

    [Header("Ad mob")]
    public bool anunciosVistos;

    [Header("Teams")]
    public Team team;
    public TextMeshProUGUI teamName;
    public TextMeshProUGUI playerCount;
    public TextMeshProUGUI teamPosition;
    public TextMeshProUGUI teamCoins;
    public int feeEvent;

    [SerializeField]
    public bool eventStarted;

    public ControlButtons()
    {

    }

    /// <summary>
    /// Only the world or friends container is handled. If neither is active, inputText and
    /// sliderBet keep their previous references. The children are found by name, so renaming
    /// "TextMeshPro - InputField" or "Slider" makes Find return null and GetComponent throw.
    /// </summary>
    public void ChallengeRanking()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.currentControl = this;
        Singleton<RankingBH>.instance.ajusteApuesta.SetActive(true);
        Singleton<AjusteaPuesta>.instance.challenge.distractores.Clear();
        Singleton<AjusteaPuesta>.instance.challenge.powerUps.Clear();
        if (Singleton<RankingBH>.instance.containerWorld.activeSelf)
        {
            Singleton<RankingBH>.instance.containerWorld.GetComponent<AjusteMundial>().SetDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<RankingBH>.instance
                .containerWorld.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<RankingBH>.instance
                .containerWorld.transform.Find("Slider").GetComponent<Slider>();
        }
        else if (Singleton<RankingBH>.instance.containerFriends.activeSelf)
        {
            Singleton<RankingBH>.instance.containerFriends.GetComponent<AjusteMundial>().SetDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<RankingBH>.instance
                .containerFriends.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<RankingBH>.instance
                .containerFriends.transform.Find("Slider").GetComponent<Slider>();
        }
        // SetActive(true) above already ran Unity's OnEnable if the panel was inactive, before
        // inputText and sliderBet were reassigned. This second call runs it again with the new
        // references.
        Singleton<RankingBH>.instance.ajusteApuesta.GetComponent<AjusteaPuesta>().OnEnable();
    }
   
    /// <summary>
    /// Ranking's two cases appear here too, plus a fallback to the online container. That container
    /// clears power-ups and distractors instead of setting distractors.
    /// </summary>
    public void ChallengeChallenge()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.currentControl = this;
        Singleton<ChallengeBH>.instance.ajusteApuesta.SetActive(true);
        Singleton<AjusteaPuesta>.instance.challenge.distractores.Clear();
        Singleton<AjusteaPuesta>.instance.challenge.powerUps.Clear();
        if (Singleton<ChallengeBH>.instance.containerWorld.activeSelf)
        {
            Singleton<ChallengeBH>.instance.containerWorld.GetComponent<AjusteMundial>().SetDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<ChallengeBH>.instance
                .containerWorld.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<ChallengeBH>.instance
                .containerWorld.transform.Find("Slider").GetComponent<Slider>();
        }
        else if (Singleton<ChallengeBH>.instance.containerFriends.activeSelf)
        {
            Singleton<ChallengeBH>.instance.containerFriends.GetComponent<AjusteMundial>().SetDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<ChallengeBH>.instance
                .containerFriends.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<ChallengeBH>.instance
                .containerFriends.transform.Find("Slider").GetComponent<Slider>();
        }
        else
        {
            Singleton<ChallengeBH>.instance.containerOnline.GetComponent<AjusteMundial>().CleanPowerUpsDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<ChallengeBH>.instance
                .containerOnline.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<ChallengeBH>.instance
                .containerOnline.transform.Find("Slider").GetComponent<Slider>();
        }
        Singleton<ChallengeBH>.instance.ajusteApuesta.GetComponent<AjusteaPuesta>().OnEnable();
    }
    /// <summary>
    /// Only the world container is wired. If it is inactive, the panel keeps its previous input and
    /// slider.
    /// </summary>
    public void ChallengeEvent()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.currentControl = this;
        Singleton<EventBH>.instance.ajusteApuesta.SetActive(true);
        Singleton<AjusteaPuesta>.instance.challenge.distractores.Clear();
        Singleton<AjusteaPuesta>.instance.challenge.powerUps.Clear();
        if (Singleton<EventBH>.instance.containerMundial.activeSelf)
        {
            Singleton<EventBH>.instance.containerMundial.GetComponent<AjusteMundial>().SetDistractors();
            Singleton<AjusteaPuesta>.instance.inputText = Singleton<EventBH>.instance
                .containerMundial.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<EventBH>.instance
                .containerMundial.transform.Find("Slider").GetComponent<Slider>();
        }
        Singleton<EventBH>.instance.ajusteApuesta.GetComponent<AjusteaPuesta>().OnEnable();
    }
    /// <summary>
    /// The invite is recorded in Cloud and sent as a Facebook request. Then the row's "Invite_btn"
    /// is disabled so the same friend is not invited twice from it.
    /// </summary>
    public void Invite()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        Singleton<Cloud>.instance.InviteFriend(fb_id);
        FBManager.Instance.Invite(fb_id);
        transform.Find("Invite_btn").GetComponent<Button>().interactable = false;
    }
    /// <summary>
    /// Each friend is recorded in Cloud one by one. With an empty list, Invite still receives an
    /// empty list.
    /// </summary>
    public void InviteAll()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        // fb_ids collects every friend for one Facebook request.
        List<object> fb_ids = new List<object>();
        foreach (var item in nonInvitedFriends)
        {
            Singleton<Cloud>.instance.InviteFriend(item.facebook_id);
            fb_ids.Add(item.facebook_id);
        }
        FBManager.Instance.Invite(fb_ids);
        transform.Find("Invite Them").GetComponent<Button>().interactable = false;
    }
    /// <summary>
    /// Whether the profile counts as a friend depends on the name of the row's great-grandparent
    /// containing "Friend". Moving the row in the hierarchy changes this result.
    /// </summary>
    public void GoToProfile(string currenScene)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.instance.prevProfileScene = currenScene;
        GameManager.instance.idCurrentUser = user_id;
        GameManager.instance.isProfileFriend = transform.parent.parent.parent.name.Contains("Friend");
        Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.PROFILE];
        Singleton<ScreenManager>.instance.chargeLoading = true;
    }
    /// <summary>
    /// Ownership is checked by character id before anything is charged. The purchase then goes
    /// through Purchaser using the store product id.
    /// </summary>
    public void PurchaseProduct()
    {
        foreach (var item in GameManager.instance.userData.characters)
        {
            if (item.id == idCharacter)
            {
                OpenAlreadyHave();
                return;
            }
        }
        ViewCharacter view = new ViewCharacter();
        view.id = idCharacter;
        view.nameCharacter = prefabName;
        view.nameUniform = textureName;
        view.url = urlBundle;
        Singleton<Purchaser>.instance.PurchaseProduct(idProduct, view ,product_id);
    }
    public void PurchaseCoins()
    {
        Singleton<Purchaser>.instance.PurchaseProduct(idProduct, amount, product_id);
    }
    /// <summary>
    /// The coin check comes first, so a player who is short of coins sees that popup even if the
    /// character is owned. A balance equal to amount is allowed; for example, 50 coins with amount
    /// 30 leaves 20. The balance is saved and both store labels are updated. The spend is reported
    /// as -amount, and the character is then granted with a null product id.
    /// </summary>
    public void PurchaseProductCoins()
    {
        if (GameManager.instance.userData.coinsAcumulated < amount)
        {
            OpenNotSuficientCoins();
            return;
        }
        foreach ( var item in GameManager.instance.userData.characters)
        {
            if (item.id == idCharacter)
            {
                OpenAlreadyHave();
                return;
            }
        }
        GameManager.instance.userData.coinsAcumulated -= amount;
        PersistentUserData.SaveUserData(GameManager.instance.userData);
        Singleton<StoreBH>.instance.coinsMain.text = Singleton<StoreBH>.instance.coins.text = GameManager.instance.userData.coinsAcumulated.ToString();
        GameManager.instance.ReportCoins(-amount, "Store", product_id);
        ViewCharacter view = new ViewCharacter();
        view.id = idCharacter;
        view.nameCharacter = prefabName;
        view.nameUniform = textureName;
        view.url = urlBundle;
        Singleton<Purchaser>.instance.PurchaseProduct(null, view, product_id);
    }
    /// <summary>
    /// Both popup callbacks only log; closing the popup changes nothing.
    /// </summary>
    void OpenNotSuficientCoins()
    {
        MNPopup popup = new MNPopup("Not enought coins!", "Buy them on the store.");
        popup.AddAction("Ok", () => {
            Debug.Log("Ok action callback");
        });
        popup.AddDismissListener(() => {
            Debug.Log("dismiss listener");
        });
        popup.Show();
    }
    void OpenAlreadyHave()
    {
        MNPopup popup = new MNPopup("Already purchased!", "You already purchased this character.");
        popup.AddAction("Ok", () => {
            Debug.Log("Ok action callback");
        });
        popup.AddDismissListener(() => {
            Debug.Log("dismiss listener");
        });
        popup.Show();
    }

    /// <summary>
    /// indiceAction must be a valid index into idAction. Action ids outside 1–11 do nothing.
    /// </summary>
    public void FeedAction(int indiceAction)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        switch (idAction[indiceAction].id_action)
        {
            case 1:
                Application.OpenURL(idAction[indiceAction].link);
                break;

            case 2:
                Singleton<ControlScenes>.instance.GoToStore();
                break;

            case 3:
                // A logged-in player gets no action here. The login scene loads directly, not
                // through ScreenManager.
                if (GameManager.instance.userData.isLogged == false)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(Settings.listLevels[SCENES.LOGIN]);
                }
                break;

            case 4:
                FBManager.Instance.Share(idAction[indiceAction].img_src);
                break;

            case 5:
                ShowAd();
                break;

            case 6:
                GameManager.Instance.currentControl = this;
                Singleton<FeedBH>.instance.ajusteApuesta.SetActive(true);
                // Both lists are cleared, so choices from an earlier challenge do not carry over.
                Singleton<AjusteaPuesta>.instance.challenge.distractores.Clear();
                Singleton<AjusteaPuesta>.instance.challenge.powerUps.Clear();
                Singleton<FeedBH>.instance.containerFriends.GetComponent<AjusteMundial>().SetDistractors();
                Singleton<AjusteaPuesta>.instance.inputText = Singleton<FeedBH>.instance
                	.containerFriends.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
            	Singleton<AjusteaPuesta>.instance.sliderBet = Singleton<FeedBH>.instance
                	.containerFriends.transform.Find("Slider").GetComponent<Slider>();            	
                Singleton<FeedBH>.instance.ajusteApuesta.GetComponent<AjusteaPuesta>().OnEnable();
                break;

            case 7:
                GameManager.Instance.currentControl = this;
                // A fresh challenge record carries only the id. The power-up list stays empty and
                // only the challenge's distractor ids are passed on.
                GameManager.Instance.currentChallenge = new ViewChallengePlayed();
                GameManager.Instance.currentChallenge.challenge_id = challengeInfo.id;
                List<int> distractorsList = new List<int>();
                List<int> powerUpsList = new List<int>();
                foreach (var item in challengeInfo.distractors)
                {
                    distractorsList.Add(item.id);
                }
                GameManager.Instance.GoToChallenge("Challenge", distractorsList, powerUpsList,betSecretChallenge);
                break;

            case 8:
                // After the cancel request, the row removes itself.
                Singleton<Cloud>.instance.CancelChallenge(challengeInfo.id);
                Destroy(gameObject);
                break;

            case 9:
                // Unlike InviteAll, this only records invites in Cloud and sends no Facebook
                // request.
                foreach (var item in facebookIDs)
                {
                    Singleton<Cloud>.instance.InviteFriend(item.id_facebook);
                }
                transform.Find("Coins").Find("Invite all").GetComponent<Button>().interactable = false;
                break;

            case 10:
                Singleton<Cloud>.instance.InviteFriend(id_facebook);
                transform.Find("inviteFriend").Find("Invite").GetComponent<Button>().interactable = false;
                break;

            case 11:
                if (GameManager.instance.userData.isLogged)
                {
                    // Logged-in players enter the event scene only once eventStarted is set;
                    // before that FeedBH shows its notice.
                    if (eventStarted)
                    {
                        GameManager.Instance.currentControl = this;
                        Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.WORLDCUP];
                        Singleton<ScreenManager>.instance.chargeLoading = true;
                    }
                    else
                    {
                        Singleton<FeedBH>.instance.NotificEvent();
                    }
                }
                else
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(Settings.listLevels[SCENES.LOGIN]);
                }
                
                break;
        }
    }

    public void ShowAd()
    {
        // The flag blocks a second Show while a video is in progress. HandleShowResult clears it.
        if (viendoAnuncio) return;
        viendoAnuncio = true;
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(placementId, options);
    }
    public string placementId = "rewardedVideo";
    public int coinsPerAd = 10;
    /// <summary>
    /// Only Finished pays. For example, 40 coins plus coinsPerAd 10 becomes 50, which is saved,
    /// shown on the feed label and reported to GameManager. Skipped and Failed only log. The flag
    /// is cleared for every result.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            anunciosVistos = true;
            GameManager.Instance.userData.coinsAcumulated += coinsPerAd;
            PersistentUserData.SaveUserData(GameManager.Instance.userData);
            Singleton<FeedBH>.instance.coins.text = GameManager.Instance.userData.coinsAcumulated.ToString();
            GameManager.instance.ReportCoins(coinsPerAd, "Ad", 0);
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
        viendoAnuncio = false;
    }

    public void JoinEventTeam()
    {

        // The row is registered as current before JoinTeam runs, as the challenge methods do.
        GameManager.Instance.currentControl = this;
        Singleton<EventBH>.instance.JoinTeam();
     
    }
    /// <summary>
    /// Any scene name can be loaded through ScreenManager's loading flow.
    /// </summary>
    public void RestartApp(string scene)
    {
        Singleton<ScreenManager>.instance.sceneName = scene;
        Singleton<ScreenManager>.instance.chargeLoading = true;
    }
    public void GoToInfinito()
    {
        Singleton<ControlScenes>.instance.GoToInfinito();
    }
    private bool viendoAnuncio;
}
