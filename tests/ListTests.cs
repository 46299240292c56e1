using System.Linq;
using UnityEngine;
using Xunit;

public class ListTests : ServerTest
{
    GameManager gm => GameManager.Instance;

    public ListTests()
    {
        Launch();
        Assert.True(RunUntilScene("Main"));
    }

    /// <summary>Signs a player up through the game and gives it coins through a coin report.</summary>
    int SignUp(string name, int coins)
    {
        int scenes = UnityEngine.SceneManagement.SceneManager.Loaded.Count;
        Cloud.instance.SignUp(name + "@mail.test", "pw", name, null);
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.Loaded.Count > scenes));
        Assert.True(RunUntilScene("Challenge"));
        gm.ReportCoins(coins, "Arcade", 0);
        Assert.True(Engine.RunUntil(() => gm.userData.viewCoins.Count == 0));
        return gm.userData.mainId;
    }

    [Fact]
    public void RankingsListWorldFriendsAndArcadeFromTheServer()
    {
        int ana = SignUp("Ana", 30);
        Cloud.instance.NoticeCampaign(ana, 95);
        int bo = SignUp("Bo", 50);
        Cloud.instance.NoticeCampaign(bo, 125);
        Assert.True(Engine.RunUntil(() => server.Campaigns.Count == 2));

        RankingBH ranking = null;
        Engine.Build(() =>
        {
            ranking = new GameObject("Ranking").AddComponent<RankingBH>();
            foreach (var sv in new[] { "svWorld", "svFriends", "svArcade" })
                typeof(RankingBH).GetField(sv).SetValue(ranking, TestScene.ScrollView(ranking.transform, sv));
            ranking.puesto = ranking.puestoArcade = TestScene.Prefab<ControlButtons>("puesto");
            ranking.marker = ranking.markerArcade = TestScene.Prefab<ControlButtons>("marker");
            TestScene.Fill(ranking);
        });
        Assert.True(Engine.RunUntil(() => TestScene.Content(ranking.svArcade).childCount == 2 && TestScene.Content(ranking.svWorld).childCount == 2));

        var world = TestScene.Content(ranking.svWorld).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToList();
        Assert.Equal(new[] { "Bo", "Ana" }, world.Select(r => r.cName.text));
        Assert.Equal(new[] { "1", "2" }, world.Select(r => r.position.text));
        Assert.Equal("marker(Clone)", world[0].name);
        Assert.Equal(50, world[0].amount);
        var arcade = TestScene.Content(ranking.svArcade).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToList();
        Assert.Equal(new[] { "00:02:05", "00:01:35" }, arcade.Select(r => r.hours.text));
        Assert.Single(TestScene.Content(ranking.svFriends).Cast<Transform>());

        ranking.ButtonArcade();
        Assert.True(ranking.svArcade.activeSelf);
        Assert.False(ranking.svWorld.activeSelf);
        ranking.ButtonFriends();
        Assert.True(ranking.svFriends.activeSelf && ranking.containerFriends.activeSelf);
    }
}
