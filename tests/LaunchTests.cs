using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    static void Launch()
    {
        Program.RegisterLaunchScenes();
        SceneManager.LoadScene("LogoLoading");
    }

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
        PersistentUserData.SaveUserData(new UserData { alreadyOpened = true, coinsAcumulated = 40 });
        Launch();
        Assert.True(Engine.RunUntil(() => SceneManager.Loaded.Contains("Feed") && !ScreenManager.instance.isLoading));

        Assert.Equal(new[] { "LogoLoading", "Empty", "Loading", "Feed" }, SceneManager.Loaded);
        Assert.Null(GameObject.Find("LoadingSceneManager"));
        Assert.False(GameObject.Find("Loading").transform.Find("FadeSprite").gameObject.activeSelf);
        Assert.Equal(40, GameManager.Instance.userData.coinsAcumulated);
        Assert.Empty(Engine.Exceptions);
    }
}
