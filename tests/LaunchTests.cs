/*
 * Drives full app launches from different saved profiles and checks which scenes load, in which
 * order, and what ends up saved or held by GameManager. A launch with no save expects LogoLoading,
 * Empty, Main and one default character. A save marked already opened expects Loading and then
 * Feed. A logged-in save with pending coin entries expects them sent to the test server and the
 * player marked online.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void FirstLaunchSavesTheDefaultCharacterAndOpensMain()
    {
        Launch();
        Assert.True(Engine.RunUntil(() => SceneManager.Loaded.Contains("Main")));

        UserData saved = PersistentUserData.LoadUserData();
        Assert.Equal(new[] { "LogoLoading", "Empty", "Main" }, SceneManager.Loaded);
        Assert.Equal("Generico", saved.characters.Single().nameCharacter);
        Assert.Equal(0, saved.coinsAcumulated);
        Assert.Equal(GameState.InitApp, GameManager.Instance.gameState);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LaterLaunchGoesToFeedThroughTheLoadingScene()
    {
        // The profile is saved before Launch so the launch reads it; alreadyOpened is the flag
        // this test sets to get the Loading and Feed path instead of Main.
        PersistentUserData.SaveUserData(new UserData { alreadyOpened = true, coinsAcumulated = 40 });
        Launch();
        // Waiting also for isLoading to clear makes sure the loading scene's own teardown, checked
        // just below, has finished.
        Assert.True(Engine.RunUntil(() => SceneManager.Loaded.Contains("Feed") && !ScreenManager.instance.isLoading));

        Assert.Equal(new[] { "LogoLoading", "Empty", "Loading", "Feed" }, SceneManager.Loaded);
        Assert.Null(GameObject.Find("LoadingSceneManager"));
        Assert.False(GameObject.Find("Loading").transform.Find("FadeSprite").gameObject.activeSelf);
        Assert.Equal(40, GameManager.Instance.userData.coinsAcumulated);
        Assert.Empty(Engine.Exceptions);
    }
}

public class LoggedInLaunchTests : ServerTest
{
    [Fact]
    public void LoggedInLaunchReplaysPendingCoinsAndReportsOnline()
    {
        server.Players.Add(new GameServer.Player { id = 1, email = "a@mail.test", password = "pw", userToken = "t", imgSrc = "", balance = 10 });
        // The server holds a balance of 10 and the save holds 17 with one pending entry of 7
        // coins; after launch the test expects one coin report for player 1, a server balance of
        // 17 and an emptied pending list.
        PersistentUserData.SaveUserData(new UserData
        {
            alreadyOpened = true, isLogged = true, mainId = 1, coinsAcumulated = 17,
            viewCoins = new List<ViewCoins> { new ViewCoins { coins = 7, entity = "Arcade", registered_at = "2026-12-13 10:00:00" } },
        });
        Launch();
        Assert.True(RunUntilScene("Feed"));
        Assert.True(Engine.RunUntil(() => GameManager.Instance.userData.viewCoins.Count == 0));
        Assert.True(Engine.RunUntil(() => server.Players[0].status == (int)STATUS.ONLINE));

        Assert.Equal(1, server.CoinReports.Single().player_id);
        Assert.Equal(17, server.Players[0].balance);
        Assert.Equal(17, PersistentUserData.LoadUserData().coinsAcumulated);
    }
}
