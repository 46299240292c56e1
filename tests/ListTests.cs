/*
 * Builds the ranking and challenge behaviours by hand over test scroll views, row prefabs and bet
 * panels, then checks the rows they fill from players on the test server. ListTests is the shared
 * base: its constructor launches the app to Main, and SignUp registers a player through Cloud,
 * waits for the Challenge scene and reports coins so the player has a balance. Players are signed
 * up in sequence, so the last one signed up is the player logged in when the scene is built. The
 * challenge test also covers online status, Facebook friends and the invites sent to them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RankingTests : ListTests
{
    /// <summary>What the ranking scene holds: the three lists, their row prefabs and the bet panel.</summary>
    internal static RankingBH Build()
    {
        RankingBH ranking = null;
        Engine.Build(() =>
        {
            ranking = new GameObject("Ranking").AddComponent<RankingBH>();
            // The scroll view fields are set by name through reflection; if a name no longer
            // matches a public field, GetField returns null and SetValue throws.
            foreach (var sv in new[] { "svWorld", "svFriends", "svArcade" })
                typeof(RankingBH).GetField(sv).SetValue(ranking, TestScene.ScrollView(ranking.transform, sv));
            // One row prefab and one marker prefab serve the world, friends and arcade lists
            // alike.
            ranking.puesto = ranking.puestoArcade = TestScene.Prefab<ControlButtons>("puesto");
            ranking.marker = ranking.markerArcade = TestScene.Prefab<ControlButtons>("marker");
            ranking.containerWorld = TestScene.BetContainer(ranking.transform, "containerWorld");
            ranking.containerFriends = TestScene.BetContainer(ranking.transform, "containerFriends");
            ranking.ajusteApuesta = TestScene.BetPanel(ranking.transform);
            TestScene.Fill(ranking);
        });
        return ranking;
    }

    [Fact]
    public void RankingsListWorldFriendsAndArcadeFromTheServer()
    {
        int ana = SignUp("Ana", 30);
        // Campaign times of 95 and 125 seconds are expected in the arcade list as 00:01:35 and
        // 00:02:05, with 125 seconds (2 min 5 s) listed first.
        Cloud.instance.NoticeCampaign(ana, 95);
        int bo = SignUp("Bo", 50);
        Cloud.instance.NoticeCampaign(bo, 125);
        // Both campaigns must reach the server before the ranking is built, or its arcade list
        // would be filled without them.
        Assert.True(Engine.RunUntil(() => server.Campaigns.Count == 2));

        var ranking = Build();
        // The expected counts are two rows each in world and arcade for the two players, and one
        // row in friends.
        Assert.True(Engine.RunUntil(() => TestScene.Content(ranking.svArcade).childCount == 2 && TestScene.Content(ranking.svWorld).childCount == 2 && TestScene.Content(ranking.svFriends).childCount == 1));

        var world = TestScene.Content(ranking.svWorld).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToList();
        Assert.Equal(new[] { "Bo", "Ana" }, world.Select(r => r.cName.text));
        Assert.Equal(new[] { "1", "2" }, world.Select(r => r.position.text));
        // Bo, the player signed up last and so the one logged in, is shown first from the marker
        // prefab rather than puesto, carrying his 50 coins; Ana's 30 coins put her second.
        Assert.Equal("marker(Clone)", world[0].name);
        Assert.Equal(50, world[0].amount);
        var arcade = TestScene.Content(ranking.svArcade).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToList();
        Assert.Equal(new[] { "00:02:05", "00:01:35" }, arcade.Select(r => r.hours.text));
        Assert.Single(TestScene.Content(ranking.svFriends).Cast<Transform>());

        // Each tab button is expected to show its own list and hide the others; the friends button
        // also shows the friends bet container.
        ranking.ButtonArcade();
        Assert.True(ranking.svArcade.activeSelf);
        Assert.False(ranking.svWorld.activeSelf);
        ranking.ButtonFriends();
        Assert.True(ranking.svFriends.activeSelf && ranking.containerFriends.activeSelf);
    }
}

public abstract class ListTests : ServerTest
{
    protected GameManager gm => GameManager.Instance;

    protected ListTests()
    {
        // Every test in a subclass therefore starts from a launched app sitting in the Main scene.
        Launch();
        Assert.True(RunUntilScene("Main"));
    }

    /// <summary>Signs a player up through the game and gives it coins through a coin report.</summary>
    protected int SignUp(string name, int coins)
    {
        // Counting the loaded scenes first lets the next wait tell that the sign-up caused a new
        // scene load, instead of matching one already loaded.
        int scenes = UnityEngine.SceneManagement.SceneManager.Loaded.Count;
        Cloud.instance.SignUp(name + "@mail.test", "pw", name, null);
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.Loaded.Count > scenes));
        Assert.True(RunUntilScene("Challenge"));
        // The coins are reported as Arcade with a last argument of 0; the wait for an empty
        // pending coin list is what the tests use to know the report reached the server before the
        // id is returned.
        gm.ReportCoins(coins, "Arcade", 0);
        Assert.True(Engine.RunUntil(() => gm.userData.viewCoins.Count == 0));
        // This mainId is the id the server's rows carry; the challenge test compares it with each
        // row's user_id.
        return gm.userData.mainId;
    }
}

public class ChallengeListTests : ListTests
{
    /// <summary>What the challenge scene holds: the three lists, their row prefabs and the bet panel.</summary>
    internal static ChallengeBH Build()
    {
        ChallengeBH challenge = null;
        Engine.Build(() =>
        {
            challenge = new GameObject("Challenge").AddComponent<ChallengeBH>();
            foreach (var sv in new[] { "svWorld", "svFriends", "svOnline" })
                typeof(ChallengeBH).GetField(sv).SetValue(challenge, TestScene.ScrollView(challenge.transform, sv));
            challenge.puesto = TestScene.Prefab<ControlButtons>("puesto");
            challenge.inviteAllObject = TestScene.Prefab<ControlButtons>("inviteAll");
            challenge.nonInvited = TestScene.Prefab<ControlButtons>("nonInvited");
            challenge.invited = TestScene.Prefab<ControlButtons>("invited");
            foreach (var c in new[] { "containerWorld", "containerFriends", "containerOnline" })
                typeof(ChallengeBH).GetField(c).SetValue(challenge, TestScene.BetContainer(challenge.transform, c));
            challenge.ajusteApuesta = TestScene.BetPanel(challenge.transform);
            TestScene.Fill(challenge);
        });
        return challenge;
    }

    [Fact]
    public void ChallengeListsShowWorldFriendsAndOnlinePlayersAndInvitesGoOut()
    {
        int ana = SignUp("Ana", 30);
        // Pausing while Ana is logged in, then signing up Bo, is expected to leave Ana offline and
        // Bo online, so only Bo appears in the online list.
        Cloud.instance.OnApplicationPause(true);
        int bo = SignUp("Bo", 50);
        Assert.True(Engine.RunUntil(() => server.Players[0].status == (int)STATUS.OFFLINE && server.Players[1].status == (int)STATUS.ONLINE));
        SignUp("Cy", 20);
        server.Players[2].facebookId = "9009";
        // Cy, now the logged-in player, gets Facebook id 9009 with two friends, 4004 and 5005; the
        // friends list is expected to hold an invite-all row first, then one row per friend.
        server.FacebookFriends["9009"] = new System.Collections.Generic.Dictionary<string, string> { ["4004"] = "Dee", ["5005"] = "Eli" };

        var challenge = Build();
        Assert.True(Engine.RunUntil(() => TestScene.Content(challenge.svWorld).childCount == 2 && TestScene.Content(challenge.svOnline).childCount == 1));

        var world = TestScene.Content(challenge.svWorld).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToList();
        Assert.Equal(new[] { "Bo", "Ana" }, world.Select(r => r.cName.text));
        Assert.Equal(new[] { bo, ana }, world.Select(r => r.user_id));
        Assert.Equal("Bo", TestScene.Content(challenge.svOnline).GetChild(0).GetComponent<ControlButtons>().cName.text);
        Assert.True(Engine.RunUntil(() => TestScene.Content(challenge.svFriends).childCount == 3));
        var inviteAll = TestScene.Content(challenge.svFriends).GetChild(0).GetComponent<ControlButtons>();
        Assert.Equal(new[] { "Dee", "Eli" }, TestScene.Content(challenge.svFriends).Cast<Transform>().Skip(1).Select(t => t.GetComponent<ControlButtons>().cName.text));

        LogInToFacebook("9009");
        var row = TestScene.Content(challenge.svWorld).GetChild(0).GetComponent<ControlButtons>();
        // The invite row is given a button child named Invite_btn because the test expects Invite
        // to make that button non-interactable.
        TestScene.Child(row.transform, "Invite_btn").AddComponent<UnityEngine.UI.Button>();
        // Inviting Facebook id 4004 is expected to record one server invite with the current
        // player as referrer, one Facebook request, and to show the invited screens.
        row.fb_id = "4004";
        row.Invite();
        Assert.True(Engine.RunUntil(() => server.Invites.Count == 1));
        Assert.Equal("4004", server.Invites[0].friend_facebook_id);
        Assert.Equal(gm.userData.mainId, server.Invites[0].player_referrer_id);
        Assert.Equal(new[] { "4004" }, Facebook.Unity.FB.Requests.Single());
        Assert.True(challenge.cvInvited.activeSelf && challenge.ivitedScreen.activeSelf);
        Assert.False(row.transform.Find("Invite_btn").GetComponent<UnityEngine.UI.Button>().interactable);

        TestScene.Child(inviteAll.transform, "Invite Them").AddComponent<UnityEngine.UI.Button>();
        // Invite-all covers both friends, including the already invited 4004, taking server
        // invites from 1 to 3 and sending one request that lists both ids.
        inviteAll.InviteAll();
        Assert.True(Engine.RunUntil(() => server.Invites.Count == 3));
        Assert.Equal(new[] { "4004", "5005" }, Facebook.Unity.FB.Requests.Last());

        ControlScenes.instance.GoToChallenge();
        Assert.True(RunUntilSceneOpened("Challenge", 4));
        // After the Challenge scene is opened again and rebuilt, both friends are expected as
        // invited rows and no invite-all row is shown.
        challenge = Build();
        Assert.True(Engine.RunUntil(() => TestScene.Content(challenge.svFriends).childCount == 2));
        Assert.Equal(new[] { "invited(Clone)", "invited(Clone)" }, TestScene.Content(challenge.svFriends).Cast<Transform>().Select(t => t.name));
    }
}
