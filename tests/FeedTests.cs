/*
 * Tests the feed screen: which cards it builds from the server's answer, what each card's action
 * does, paging on scroll, the logged-out feed and the offline view. RegisterFeedScene builds the
 * Feed scene for FeedBH. It gives one ControlButtons prefab per card type, plus prefabs for the
 * pending list, the event carousel, the ranking and the offline cards. The challenge and event
 * tests also call OpenFeed and Card, which read the feed field this class sets. A card is found by
 * its instance name: the prefab name plus the "(Clone)" suffix that Unity adds when it
 * instantiates.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FeedTests : ListTests
{
    internal static FeedBH feed;
    /// <summary>
    /// Each name becomes a prefab of the same name, and Card looks up instances by it.
    /// </summary>
    static readonly string[] cardTypes = { "event", "store_item", "info_tip", "advertisement", "friend_suggestion", "recent_challenge", "pending_challenge",
        "wait_challenge_answer", "rejected_challenge", "won_challenge", "draw", "rematch", "invite_all_friends", "invite_friend", "secret_challenge" };

    /// <summary>What the feed scene holds: the list, a prefab for each card type, the event carousel, the bet panel.</summary>
    internal static void RegisterFeedScene() => SceneManager.Register("Feed", () =>
    {
        feed = new GameObject("Feed").AddComponent<FeedBH>();
        feed.mainParent = TestScene.Content(TestScene.ScrollView(feed.transform, "list"));
        feed.cardPRefabs = cardTypes.Select(t => new CardPrefab { nombre = t, prefab = TestScene.Prefab<ControlButtons>(t) }).ToList();
        var inviteAll = feed.cardPRefabs.Single(c => c.nombre == "invite_all_friends").prefab;
        // These two cards need a Button at these child paths; one test reads the Invite button's
        // interactable flag after inviting.
        TestScene.Child(TestScene.Child(inviteAll.transform, "Coins").transform, "Invite all").AddComponent<Button>();
        var invite = feed.cardPRefabs.Single(c => c.nombre == "invite_friend").prefab;
        TestScene.Child(TestScene.Child(invite.transform, "inviteFriend").transform, "Invite").AddComponent<Button>();
        feed.pendientesInvite = Engine.Prefab(TestScene.ScrollView(null, "pendientesInvite"));
        feed.eventos = Engine.Prefab(new GameObject("eventos"));
        // The carousel's slides and dots parents are marked with these tags.
        var slides = new GameObject("slides", typeof(RectTransform)) { tag = "EventContent" };
        slides.transform.SetParent(feed.eventos.transform);
        TestScene.Child(feed.eventos.transform, "dots").tag = "EventIndex";
        feed.eventos.AddComponent<ScrollRect>().content = (RectTransform)slides.transform;
        feed.eventos.AddComponent<ScrollEvents>();
        feed.indexEvent = Engine.Prefab(new GameObject("dot"));
        // Each dot's on child starts hidden; a test checks that the first dot's is shown.
        TestScene.Child(feed.indexEvent.transform, "on").SetActive(false);
        feed.ranking = Engine.Prefab(new GameObject("ranking"));
        feed.rankingNormal = TestScene.Prefab<ControlButtons>("rankingNormal");
        feed.rankingMe = TestScene.Prefab<ControlButtons>("rankingMe");
        feed.noConnectionCard = Engine.Prefab(new GameObject("noConnectionCard"));
        feed.playArcadeOffline = Engine.Prefab(new GameObject("playArcadeOffline"));
        feed.containerFriends = TestScene.BetContainer(feed.transform, "containerFriends");
        feed.ajusteApuesta = TestScene.BetPanel(feed.transform);
        TestScene.Fill(feed);
    });

    /// <summary>
    /// Returns the first card of that type in the list; First throws when there is none.
    /// </summary>
    internal static ControlButtons Card(string type) => feed.mainParent.GetComponentsInChildren<ControlButtons>().First(c => c.name == type + "(Clone)");

    internal static bool OpenFeed(int cards)
    {
        // Counting the earlier Feed loads makes the wait require a new load, so a Feed scene
        // opened before cannot satisfy it.
        int opened = SceneManager.Loaded.Count(s => s == "Feed");
        ControlScenes.instance.GoToFeed();
        // True only once the feed holds exactly the given number of children and its requests have
        // been answered.
        return RunUntilSceneOpened("Feed", opened + 1) && Engine.RunUntil(() => feed.mainParent.childCount == cards) && RunUntilAnswered();
    }

    [Fact]
    public void FeedBuildsTheServersCardsAndEachActionDoesItsStep()
    {
        SignUp("Ana", 30);
        SignUp("Bo", 50);
        // This invite, made before opening the feed, yields the invite_friend card with Facebook
        // id 3003.
        Cloud.instance.InviteFriend("3003");
        Assert.True(Engine.RunUntil(() => server.Invites.Count == 1));
        RegisterFeedScene();
        Assert.True(OpenFeed(8));

        // The eight children in layout order mix card prefabs with the pending list, ranking and
        // event carousel.
        Assert.Equal(new[] { "friend_suggestion", "invite_all_friends", "pendientesInvite", "ranking", "eventos", "store_item", "advertisement", "info_tip" },
            feed.mainParent.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")));
        // Bo signed up last and is the current account, so the feed shows his 50 coins and
        // suggests Ana.
        Assert.Equal("50", feed.coins.text);
        Assert.Equal("Ana", Card("friend_suggestion").challenger_name.text);
        Assert.Equal(new[] { "rankingMe(Clone)", "rankingNormal(Clone)" }, feed.mainParent.Find("ranking(Clone)").Cast<Transform>().Select(t => t.name));
        Assert.Equal("3003", Card("invite_friend").id_facebook);
        Assert.Equal(server.Event.name, Card("event").title1.text);
        Assert.True(feed.mainParent.Find("eventos(Clone)/dots").GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => Card("info_tip").img_src.sprite != null));

        // Sharing needs a Facebook log-in. Action 0 opens the tip's link and action 2 shares its
        // image.
        LogInToFacebook("7007");
        var tip = Card("info_tip");
        tip.FeedAction(0);
        Assert.Equal(tip.idAction[0].link, Application.OpenedUrls.Last());
        tip.FeedAction(2);
        Assert.Equal(tip.idAction[2].img_src, Facebook.Unity.FB.Shared.Last().ToString());

        Card("advertisement").FeedAction(0);
        // The advertisement action raises Bo's server balance from 50 to 60, and the coin text
        // follows.
        Assert.True(Engine.RunUntil(() => server.Players[1].balance == 60));
        Assert.Equal("60", feed.coins.text);

        Card("invite_all_friends").FeedAction(0);
        Card("invite_friend").FeedAction(0);
        // Inviting all and inviting one friend add two invites to the first, making 3. The Invite
        // button is then disabled and the scene stays on Feed.
        Assert.True(Engine.RunUntil(() => server.Invites.Count == 3));
        Assert.False(Card("invite_friend").transform.Find("inviteFriend/Invite").GetComponent<Button>().interactable);
        Assert.Equal("Feed", SceneManager.Loaded.Last());

        Card("friend_suggestion").FeedAction(0);
        Assert.True(feed.ajusteApuesta.activeSelf);
        // The friend suggestion opens the bet panel at 30, Ana's balance and the lower one.
        Assert.Equal("30", AjusteaPuesta.instance.inputText.text);

        Card("store_item").FeedAction(0);
        Assert.Equal("Store", ScreenManager.instance.sceneName);
        Card("event").FeedAction(0);
        // The event card is stored as currentControl, and then WorldCup loads.
        Assert.Equal(Card("event"), gm.currentControl);
        Assert.True(RunUntilScene("WorldCup"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterALogInTheFeedShowsTheAccountsCoinsGroupsPendingChallengesAndPages()
    {
        int ana = SignUp("Ana", 30), bo = SignUp("Bo", 40), cy = SignUp("Cy", 50);
        // Bo and Cy challenged Ana, and played three challenges between them.
        GameServer.Challenge Challenge(int id, int challenger, int challenged, string state) =>
            new GameServer.Challenge { id = id, challenger = challenger, challenged = challenged, bet = id, state = state, winner = cy, distractors = new(), powerUps = new() };
        // Challenges 1 to 3 are done and bet their own id; 4 and 5 are open against Ana.
        server.Challenges.AddRange(new[] { Challenge(1, bo, cy, "done"), Challenge(2, cy, bo, "done"), Challenge(3, bo, cy, "done"), Challenge(4, bo, ana, "open"), Challenge(5, cy, ana, "open") });
        Cloud.instance.LogIn("Ana@mail.test", "pw");
        Assert.True(Engine.RunUntil(() => gm.userData.mainId == ana) && RunUntilSceneOpened("Challenge", 4));
        RegisterFeedScene();
        Assert.True(OpenFeed(10));
        Assert.True(Engine.RunUntil(() => feed.coins.text == "30"));

        var pending = feed.mainParent.Find("pendientesInvite(Clone)/Viewport/Content").GetComponentsInChildren<ControlButtons>();
        // Pending challenges come newest first, Cy's (id 5) before Bo's (id 4). Recent ones are
        // likewise 3, 2, 1, each bet showing the id.
        Assert.Equal(new[] { ("Cy", cy), ("Bo", bo) }, pending.Select(c => (c.challenger_name.text, c.user_id)));
        var recent = feed.mainParent.GetComponentsInChildren<ControlButtons>().Where(c => c.name == "recent_challenge(Clone)");
        Assert.Equal(new[] { "Bo Cy 3", "Cy Bo 2", "Bo Cy 1" }, recent.Select(c => c.challenger_name.text + " " + c.challenged_name.text + " " + c.bet.text));
        // Refusing the first pending card, Cy's, marks challenge 5 (index 4) refused and leaves
        // one pending card.
        pending[0].FeedAction(1);
        Assert.True(Engine.RunUntil(() => server.Challenges[4].state == "refused" && feed.mainParent.Find("pendientesInvite(Clone)/Viewport/Content").childCount == 1));

        // Scrolling past the bottom loads the next page, which replaces the whole list with its
        // single info tip.
        feed.mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = -0.1f;
        Assert.True(Engine.RunUntil(() => feed.mainParent.Find("info_tip(Clone)") != null));
        Engine.Frame();
        Assert.Equal(new[] { "info_tip(Clone)" }, feed.mainParent.Cast<Transform>().Select(t => t.name));

        // A failed balance request keeps the coins, whatever its error body says.
        AnswerEveryRequestWith(500, JsonUtility.ToJson(new ViewError { code = 500, message = "down" }));
        Cloud.instance.GetBalance(ana);
        Assert.True(RunUntilAnswered());
        Assert.Equal((30, 30, "30"), (gm.userData.coinsAcumulated, PersistentUserData.LoadUserData().coinsAcumulated, feed.coins.text));
    }

    [Fact]
    public void APageWhoseEntriesMakeMoreThanTenCardsIsClearedWholeForTheNextPage()
    {
        RegisterFeedScene();
        Assert.True(OpenFeed(5));
        Engine.Run(0.5f);
        // The first entry holds twelve ads, so the first ten entries make 21 cards.
        feed.ArmaFeed(new ViewCards { feed = Enumerable.Range(0, 11).Select(i => new Feed { type = "advertisement", info = Enumerable.Range(0, i == 0 ? 12 : 1).Select(_ => new Info()).ToList() }).ToList() });
        Assert.True(Engine.RunUntil(() => feed.mainParent.childCount == 21));
        var list = feed.mainParent.parent.parent.GetComponent<ScrollRect>();
        Engine.Frame();
        list.verticalNormalizedPosition = -0.1f;
        // Loading the next page clears all 21 cards, leaves the one from entry 10 and puts the
        // scroll back at the top.
        Assert.True(Engine.RunUntil(() => list.verticalNormalizedPosition == 1));
        Assert.Equal(1, feed.mainParent.childCount);
    }

    [Fact]
    public void LoggedOutFeedIsTheGeneralOneAndItsActionsGoToLogIn()
    {
        RegisterFeedScene();
        Assert.True(OpenFeed(5));
        // Logged out, the feed is requested from the general feeds endpoint.
        lock (WWW.Sent) Assert.Contains(WWW.Sent, r => r.EndsWith("/api/feeds"));

        // Both actions need an account, so each opens LogIn instead, which makes two openings.
        Card("info_tip").FeedAction(1);
        Card("event").FeedAction(0);
        Assert.True(RunUntilSceneOpened("LogIn", 2));
    }

    [Fact]
    public void WithoutTheServerTheFeedShowsTheOfflineViewAndKeepsThePlayerInIt()
    {
        // Points the client at a local port where no game server is expected, so its requests
        // fail.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
        RegisterFeedScene();
        Assert.True(OpenFeed(2));
        Assert.Equal(new[] { "noConnectionCard(Clone)", "playArcadeOffline(Clone)" }, feed.mainParent.Cast<Transform>().Select(t => t.name));
        Assert.True(feed.notInternet);
        // Scrolling the offline view must not throw.
        feed.mainParent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = -0.1f;
        Engine.Frame();
        Assert.Empty(Engine.Exceptions);

        ControlScenes.instance.GoToChallenge();
        // Leaving the offline feed for challenges only shows a Connection error popup.
        Assert.Equal("Connection error", MNPopup.Shown.Last().title);
    }
}
