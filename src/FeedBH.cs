/*
 * Builds the main feed screen. It asks Cloud for the user's balance and feed, then turns each
 * ViewCards handed to ArmaFeed into pages of at most ten feed entries, drawn as card objects under
 * mainParent. Update watches the outer ScrollRect. Pulling past the bottom draws the next page in
 * place of the current one, and pulling past the top reloads the feed scene, which starts again at
 * page zero. ArmaFeed picks a page's entries, and the PintaFeedsCard coroutine clears the old
 * cards and calls PintaCard once per entry. PintaCard chooses a prefab by the entry's type string
 * and fills it from the entry's info items. Update and these steps share indexFeed, page and
 * updatingFeed, so only one page is built at a time.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FeedBH : Singleton<FeedBH>
{
    #region Variables

    /// <summary>
    /// Table from feed entry type to card prefab. PintaCard uses the first element whose nombre
    /// equals the type, so a later element with the same name is never used, and a type with no
    /// element draws nothing for its items.
    /// </summary>
    public List<CardPrefab> cardPRefabs;
    /// <summary>
    /// Emoji prefabs picked by an item's 1-based animation value: animation 3 instantiates
    /// emojis[2], and 0 adds no emoji.
    /// </summary>
    public List<GameObject> emojis;
    /// <summary>
    /// Carousel container created once per "event" entry; PintaCard resets and fills its
    /// ScrollEvents component.
    /// </summary>
    public GameObject eventos;
    /// <summary>
    /// Page dot added to the carousel once per event slide.
    /// </summary>
    public GameObject indexEvent;
    /// <summary>
    /// Container created for each "pending_challenge" or "invite_friend" entry; that entry's cards
    /// go under its Viewport/Content child instead of mainParent.
    /// </summary>
    public GameObject pendientesInvite;
    /// <summary>
    /// Ranking container. Each ranking row uses rankingMe when the item's is_me is set and
    /// rankingNormal otherwise.
    /// </summary>
    public GameObject ranking;
    public GameObject rankingNormal;
    public GameObject rankingMe;
    /// <summary>
    /// ArmaFeedNoConnection adds this card and playArcadeOffline to mainParent.
    /// </summary>
    public GameObject noConnectionCard;
    public GameObject playArcadeOffline;
    /// <summary>
    /// Holds all cards of the current page. Its grandparent carries the ScrollRect that Update
    /// reads and PintaFeedsCard resets.
    /// </summary>
    public Transform mainParent;
    public TextMeshProUGUI coins;
    public Image profileImage;
    /// <summary>
    /// ArmaFeed turns the top store and events buttons on and the bottom store button off when the
    /// feed reports an event; it never reverses this when a later feed has none.
    /// </summary>
    public GameObject botonTopStore;
    public GameObject botonBottomStore;
    public GameObject botonEventos;
    public GameObject ajusteApuesta;
    public GameObject containerFriends;
    public GameObject NotificacionEvent;
    /// <summary>
    /// Set to true by ArmaFeedNoConnection.
    /// </summary>
    public bool notInternet;

    private GameManager gm;
    /// <summary>
    /// One past the last feed entry taken for the current page, as left by ArmaFeed's loop. Update
    /// compares it with the feed size to decide whether another page exists.
    /// </summary>
    private int indexFeed;
    /// <summary>
    /// Zero-based page number; page N covers entries N*10 to N*10+9.
    /// </summary>
    private int page;
    /// <summary>
    /// Set only by Update when it requests a page, and cleared when PintaFeedsCard finishes. On the
    /// frames in between, scroll overshoot can't start another page or reload the scene.
    /// </summary>
    private bool updatingFeed;
    /// <summary>
    /// Last feed handed to ArmaFeed. It stays null until then, which keeps Update from paging.
    /// </summary>
    private ViewCards viewCards;
    private List<Feed> feeds;
    static Dictionary<string, int> fk;
    #endregion

    #region Unity Callbacks
    void Awake()
    {
        gm = GameManager.Instance;
        // The balance request is sent only for a positive mainId.
        if (gm.userData.mainId > 0)
        {
            Cloud.instance.GetBalance(gm.userData.mainId);
        }
    }

    void Start()
    {
        // Start always begins at page 0, including after the scene reload in Update.
        indexFeed = page = 0;
        coins.text = GameManager.Instance.userData.coinsAcumulated.ToString();
        FBManager.Instance.loadImgUser(profileImage);
        Cloud.instance.DownLoadFeed(gm.userData.mainId);
        // The preloader is hidden by whichever comes first: the end of PintaFeedsCard,
        // ArmaFeedNoConnection, or OnPreloaderTimeOut five seconds later.
        MNP.ShowPreloader("Loading feed", "Please wait...");
        Invoke("OnPreloaderTimeOut", 5f);
    }

    void Update()
    {
        // Load the next page only once the list is pulled about 5% past its bottom edge, no page
        // build is already running, and a received feed still has unshown cards.
        if (mainParent.childCount > 0 && mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition <= -0.05f && !updatingFeed && viewCards != null && viewCards.feed.Count > indexFeed)
        {
            updatingFeed = true;
            // The page number is raised before ArmaFeed, which derives the page's first entry from
            // it.
            page++;
            ArmaFeed(viewCards);
        }
        else if (indexFeed > 10 && mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition >= 1.05f && !updatingFeed)
        {
            SceneManager.LoadScene(Settings.listLevels[SCENES.FEED]);
        }
        else if (indexFeed <= 10 && mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition >= 1.05f && !updatingFeed)
        {
            SceneManager.LoadScene(Settings.listLevels[SCENES.FEED]);
        }
    }
    #endregion

    #region Actions
    /// <summary>
    /// Invoked by name from Start, so renaming it silently drops the five-second timeout.
    /// </summary>
    void OnPreloaderTimeOut()
    {
        MNP.HidePreloader();
    }

    #endregion

    #region Feed
    /// <summary>
    /// Takes the next page of entries from vc and starts drawing them. It keeps vc so Update can
    /// page through it later, and copies has_event into GameManager on every call.
    /// </summary>
    public void ArmaFeed(ViewCards vc)
    {
        viewCards = vc;

        gm.hasEvent = vc.has_event;
        if (vc.has_event)
        {
            botonTopStore.SetActive(true);
            botonBottomStore.SetActive(false);
            botonEventos.SetActive(true);
        }

        feeds = new List<Feed>();

        // Stops at page*10+10 or at the first index past the end, leaving indexFeed one past the
        // last entry taken. Example with 23 entries: page 0 ends at 10, page 1 at 20, and page 2
        // takes 20–22 and ends at 23. After that, Update's Count > indexFeed test fails and no
        // further page is requested.
        for (indexFeed = page * 10; indexFeed < (page * 10) + 10; indexFeed++)
        {
            if (vc.feed.Count > indexFeed)
            {
                feeds.Add(vc.feed[indexFeed]);
            }
            else
            {
                break;
            }
        }

        // The coroutine works across frames, so cards keep appearing after ArmaFeed returns.
        StartCoroutine(PintaFeedsCard(feeds));
    }

    /// <summary>
    /// Adds the two offline cards without clearing mainParent, and hides the preloader at once.
    /// </summary>
    public void ArmaFeedNoConnection()
    {
        notInternet = true;
        Instantiate(noConnectionCard, mainParent);
        Instantiate(playArcadeOffline, mainParent);

        MNP.HidePreloader();
    }

    /// <summary>
    /// Shows the event notification object; HideNotEvent below hides it again.
    /// </summary>
    public void NotificEvent()
    {
        NotificacionEvent.SetActive(true);
    }

    public void HideNotEvent()
    {
        NotificacionEvent.SetActive(false);
    }

    IEnumerator PintaFeedsCard(List<Feed> feeds)
    {
        // Every child of the previous page is removed, one per frame, also when its entries made
        // more than ten cards.
        while (mainParent.childCount > 0)
        {
            if (mainParent.childCount > 0)
            {
                Destroy(mainParent.GetChild(0).gameObject);
                yield return null;
            }
        }

        // One entry is drawn per frame. An entry can add several objects, because PintaCard
        // creates one per info item.
        foreach (Feed card in feeds)
        {
            PintaCard(card);
            yield return null;
        }
        // When the page is complete the list jumps back to its top and any fling is stopped, so
        // the new page is read from its first card.
        mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        mainParent.parent.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;

        // Clearing the flag lets Update request another page or reload. The preloader is hidden
        // after every page, the first one included.
        updatingFeed = false;
        MNP.HidePreloader();
    }

    /// <summary>
    /// Creates the objects for one feed entry from its type string; a type not listed here creates
    /// nothing. Every case except ranking loops over card.info and, for each item, instantiates the
    /// first cardPRefabs prefab named like the type, then copies the fields that type needs into
    /// its ControlButtons. The inner search doesn't depend on the item, so every item of an entry
    /// uses the same prefab.
    /// </summary>
    void PintaCard(Feed card)
    {
        switch (card.type)
        {

            case "event":
                // One carousel per event entry, holding one slide and one page dot per info item.
                var carrousel = Instantiate(eventos, mainParent).GetComponent<ScrollEvents>();
                carrousel.scrollRect = carrousel.GetComponent<ScrollRect>();
                carrousel.scrollRect.horizontalNormalizedPosition = 0;
                carrousel.index = 0;
                carrousel.indexes = new List<GameObject>();
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            // Slide and dot parents are looked up across the scene with
                            // FindWithTag("EventContent") and FindWithTag("EventIndex").
                            var c = Instantiate(x.prefab, GameObject.FindWithTag("EventContent").transform).GetComponent<ControlButtons>();
   
      
                            carrousel.indexes.Add(Instantiate(indexEvent,GameObject.FindWithTag("EventIndex").transform));

                            c.title1.text = c.title2.text = item.title;
                            c.life_time.text = item.life_time;
                            c.idAction = item.action;
                            c.event_id = item.event_id;
                            c.eventStarted = item.started;
                            Cloud.instance.CargaImagen(c.background, item.background);
                            // childCount tells the carousel how many slides it has;
                            // ArmaEventScroll lights the first dot only when it is above zero.
                            carrousel.childCount++;
                            break;
                        }

                    }
                }
                carrousel.ArmaEventScroll();
                break;
            case "store_item":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.life_time.text = item.life_time;
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.img_src, item.img_src);

                            // Same 1-based emoji rule as the emojis field; the other card types
                            // below repeat it.
                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "info_tip":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.img_src, item.img_src);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "advertisement":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.coinsPerAd = item.ad_coins;
                            c.idAction = item.action;
                            // The advertisement image is optional: no load is requested for a null
                            // or empty img_src, so the prefab keeps its own image.
                            if (!string.IsNullOrEmpty(item.img_src))
                            {
                                Cloud.instance.CargaImagen(c.img_src, item.img_src);

                            }

                            break;
                        }

                    }
                }
                break;

            case "friend_suggestion":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.challenger_name.text = item.challenger_name;
                            c.challenge_coins.text = item.challenge_coins.ToString();
                            // Here amount takes the challenge's coin stake, while
                            // pending_challenge, rematch and secret_challenge store current_coins
                            // and ranking stores coins.
                            c.amount = item.challenge_coins;
                            c.transit_coins = item.transit_coins;
                            c.user_id = item.user_id;
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.challenger_img, item.challenger_img);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "recent_challenge":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();
                            c.life_time.text = item.life_time;
                            c.challenger_name.text = item.challenger_name;
                            c.bet.text = item.bet.ToString();
                            c.challenged_name.text = item.challenged_name;
                            c.idAction = item.action;
                            c.challengeInfo = item.challenge_info;
                            Cloud.instance.CargaImagen(c.challenger_img, item.challenger_img);
                            Cloud.instance.CargaImagen(c.challenged_img, item.challenged_img);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "pending_challenge":

                // Each pending_challenge entry gets its own container. Its items become cards
                // under Viewport/Content, which must exist in the pendientesInvite prefab, or the
                // second Find is called on null.
                var pi = Instantiate(pendientesInvite, mainParent);
               
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, pi.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();

                            c.challenger_name.text = item.challenger_name;
                            c.bet.text = item.bet.ToString();
                            c.idAction = item.action;
                            c.challengeInfo = item.challenge_info;
                            c.user_id = item.user_id;
                            c.amount = item.current_coins;
                            c.transit_coins = item.transit_coins;
                            Cloud.instance.CargaImagen(c.challenger_img, item.challenger_img);
                            
                            break;
                        }

                    }
                }
                break;

            case "wait_challenge_answer":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.life_time.text = item.life_time;
                            c.challenged_name.text = item.challenged_name;
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.challenged_img, item.challenged_img);
                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "rejected_challenge":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.quitter_name.text = item.quitter_name;
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.quitter_img, item.quitter_img);
                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;
            case "won_challenge":


                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.challenged_name.text = item.challenged_name;
                            c.coins.text = item.coins.ToString();
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.challenged_img, item.challenged_img);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "draw":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.challenged_name.text = item.challenged_name;
                            c.coins.text = item.coins.ToString();
                            c.idAction = item.action;
                            Cloud.instance.CargaImagen(c.challenged_img, item.challenged_img);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "rematch":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {
                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.user_id = item.user_id;
                            c.idAction = item.action;
                            c.challenger_name.text = item.challenger_name;
                            // The rematch card displays item.coins as the challenge amount, but
                            // keeps current_coins in amount.
                            c.challenge_coins.text = item.coins.ToString();
                            c.amount = item.current_coins;
                            c.transit_coins = item.transit_coins;
                            Cloud.instance.CargaImagen(c.challenger_img, item.challenger_img);

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "invite_all_friends":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {
                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();

                            c.title1.text = c.title2.text = item.title;
                            c.description.text = item.description;
                            c.coins.text = item.coins.ToString();
                            c.idAction = item.action;
                            // Hands the facebook_ids list to the card; no image is loaded for this
                            // type.
                            c.facebookIDs = item.facebook_ids;
                        
                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;
            
            case "invite_friend":

                // Uses the same container prefab and Viewport/Content layout as pending_challenge.
                var am = Instantiate(pendientesInvite, mainParent);

                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, am.transform.Find("Viewport").Find("Content")).GetComponent<ControlButtons>();

                            c.cName.text = item.name;

                            c.coins.text = item.coins.ToString();
                            c.idAction = item.action;
                            c.id_facebook = item.id_facebook;
                            Cloud.instance.CargaImagen(c.img_src, item.img_src);

                            break;
                        }

                    }
                }
                break;


            case "secret_challenge":
                foreach (var item in card.info)
                {
                    foreach (var x in cardPRefabs)
                    {
                        if (x.nombre == card.type)
                        {

                            var c = Instantiate(x.prefab, mainParent.transform).GetComponent<ControlButtons>();
                            c.life_time.text = item.life_time;
                            c.idAction = item.action;
                            c.challengeInfo = item.challenge_info;
                            // The secret challenge's bet goes into betSecretChallenge rather than
                            // into a text field.
                            c.betSecretChallenge = item.bet;
                            c.user_id = item.user_id;
                            c.amount = item.current_coins;
                            c.transit_coins = item.transit_coins;

                            if (item.animation > 0)
                            {
                                Instantiate(emojis[item.animation - 1], c.parentEmoji);
                            }
                            break;
                        }

                    }
                }
                break;

            case "ranking":

                // Ranking rows are built straight from rankingMe or rankingNormal, without a
                // cardPRefabs lookup; one row per info item.
                var rank = Instantiate(ranking, mainParent);

                foreach (var item in card.info)
                {

                    var c = item.is_me ? Instantiate(rankingMe, rank.transform).GetComponent<ControlButtons>() : Instantiate(rankingNormal, rank.transform).GetComponent<ControlButtons>();

                    c.cName.text = item.name;
                    c.coins.text = item.coins.ToString();
                    c.amount = item.coins;
                    c.transit_coins = item.transit_coins;
                    c.position.text = item.position.ToString();
                    c.last_position_dif.text = item.last_position_dif.ToString();
                    c.arrow.sprite = item.last_position_dif >= 0 ? c.rankingArrow[0] : c.rankingArrow[1]; //si la diferencia es positiva 0 es la flecha verde de subida, si no, 1 es la flecha roja bajando
                    // badge_id is 1-based into rankingBadge: badge_id 2 shows rankingBadge[1].
                    c.badge_id = item.badge_id;
                    c.badge.sprite = c.badge_id > 0 ? c.rankingBadge[c.badge_id - 1] : null; //si el badge id es 0, el badge es null
                    c.badge.gameObject.SetActive(c.badge_id > 0); //si el badge id es 0, el badge no se muestra, si es mayor que 0, si se muestra
                    c.user_id = item.user_id;
                    c.idAction = item.action;
                    Cloud.instance.CargaImagen(c.img_src, item.img_src);
                }
               
                break;
        }

    }
    #endregion

    void OnDestroy()
    {
        // Stops a page build still in progress, for example when Update reloads the scene
        // mid-build.
        StopAllCoroutines();
    }

}

/// <summary>
/// Serializable pair that fills the type-to-prefab table. nombre must equal the feed type string
/// exactly, since PintaCard compares with ==.
/// </summary>
[System.Serializable]
public class CardPrefab
{
    public string nombre;
    public GameObject prefab;
}
