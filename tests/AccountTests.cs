/*
 * Drives account flows end to end against the test server: e-mail sign-up and log-in, Facebook
 * log-in, log-out, and status reports on pause. The constructor clears recorded popups, launches
 * the game and waits for the Main scene. Each test then acts through Cloud, FBManager or AboutBH.
 * It checks three records that must agree: gm.userData, the saved PersistentUserData and the
 * server's player list. The own picture file under persistentDataPath is a shared cache that
 * sign-up and Facebook log-in write and log-out deletes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests : ServerTest
{
    GameManager gm => GameManager.Instance;
    /// <summary>
    /// The cached own avatar. Tests compare its bytes with the PNG encoding of the texture given at
    /// sign-up, or only check that it exists.
    /// </summary>
    string OwnPicture => Application.persistentDataPath + "/FriendImages/my_own_img";

    public AccountTests()
    {
        // Shown popups are kept in a static list, so it is emptied before launching; the tests
        // then index it from 0.
        MNPopup.Shown.Clear();
        Launch();
        Assert.True(RunUntilScene("Main"));
    }

    [Fact]
    public void EmailSignUpStoresTheAccountReplaysCoinsAndUploadsTheAvatar()
    {
        // These coins are earned before any account exists. After sign-up the server balance is 15
        // and viewCoins is empty, so the pending report went to the new account and was then
        // dropped locally.
        gm.ReportCoins(15, "Arcade", 0);
        var avatar = new Texture2D(64, 32);
        Cloud.instance.SignUp("ana@mail.test", "secret", "Ana", avatar);
        Assert.True(RunUntilScene("Challenge"));
        // The upload ends after the scene change, so the test waits until the server's image path
        // names the avatar before reading it.
        Assert.True(Engine.RunUntil(() => server.Players[0].imgSrc.Contains("avatar")));

        var player = server.Players.Single();
        Assert.True(gm.userData.isLogged);
        Assert.Equal(player.id, gm.userData.mainId);
        Assert.Equal(player.userToken, gm.userData.userToken);
        Assert.True(Engine.RunUntil(() => player.status == (int)STATUS.ONLINE));
        Assert.Equal(15, player.balance);
        Assert.Empty(gm.userData.viewCoins);
        Assert.True(PersistentUserData.LoadUserData().isLogged);
        Assert.Equal(avatar.EncodeToPNG(), File.ReadAllBytes(OwnPicture));
        // The server keeps the upload under the last path segment of imgSrc; it and the local
        // cache must hold the same PNG bytes.
        Assert.Equal(avatar.EncodeToPNG(), server.Images[player.imgSrc.Split('/').Last()]);

        var challenge = ChallengeListTests.Build();
        Assert.True(Engine.RunUntil(() => challenge.profileImage.sprite != null && challenge.profileImageInfo.sprite != null));
        Assert.Equal(avatar.EncodeToPNG(), challenge.profileImage.sprite.texture.EncodeToPNG());
        // Building the challenge list shows the cached picture, and over the whole test exactly
        // one upload request is sent.
        Assert.Single(WWW.Sent, r => r.Contains("/api/upload-image"));
    }

    [Fact]
    public void LogInWithAStoredAccountAndARefusedLogIn()
    {
        server.Players.Add(new GameServer.Player { id = 1, email = "bo@mail.test", password = "pw", name = "Bo", userToken = "tok1", imgSrc = server.Url + "/images/default.png" });

        // A wrong password must leave the account untouched: one Error popup, isLogged false and
        // mainId still 0.
        Cloud.instance.LogIn("bo@mail.test", "wrong");
        Assert.True(Engine.RunUntil(() => MNPopup.Shown.Count == 1));
        Assert.Equal("Error", MNPopup.Shown[0].title);
        Assert.False(gm.userData.isLogged);
        Assert.Equal(0, gm.userData.mainId);

        Cloud.instance.LogIn("bo@mail.test", "pw");
        Assert.True(RunUntilScene("Challenge"));
        Assert.True(gm.userData.isLogged);
        Assert.Equal(1, gm.userData.mainId);
        Assert.Equal("tok1", gm.userData.userToken);
        Assert.Equal((int)STATUS.ONLINE, server.Players[0].status);
    }

    [Fact]
    public void FacebookLogInFillsTheProfileSignsUpAndCachesTheOwnPicture()
    {
        // Friends holds one entry, so fbFriends gets one entry named Dani; the second InitFB call
        // below checks that it is not added twice.
        FB.Profile = new FacebookProfile { Id = "1001", FirstName = "Carla", LastName = "Diaz", Email = "carla@mail.test", AppLink = "https://app.link/x", Friends = { ["2002"] = "Dani" } };
        FBManager.Instance.ButtonLogin();
        Assert.True(RunUntilScene("Challenge"));
        Assert.True(Engine.RunUntil(() => server.Players[0].imgSrc.Contains("avatar")));

        var player = server.Players.Single();
        Assert.Equal("1001", player.facebookId);
        Assert.Equal("Carla", player.name);
        Assert.Equal(player.id, gm.userData.mainId);
        Assert.Equal("Diaz", gm.userData.fbLastName);
        Assert.Equal("carla@mail.test", gm.userData.email);
        Assert.Equal("https://app.link/x", gm.userData.fbAppLinkURL);
        Assert.Equal("Dani", ((Dictionary<string, object>)gm.userData.fbFriends.Single())["name"]);
        Assert.True(File.Exists(OwnPicture));

        var image = new GameObject("avatar").AddComponent<Image>();
        FBManager.Instance.loadImgUser(image);
        Assert.True(Engine.RunUntil(() => image.sprite != null));

        // Asking Facebook again adds no friend twice; with no cached picture it is fetched, cached and shown.
        FBManager.Instance.InitFB();
        Assert.Single(gm.userData.fbFriends);
        // Deleting the file and clearing profilePic leaves loadImgUser no cached copy, so it must
        // fetch the picture and write the file again.
        File.Delete(OwnPicture);
        FBManager.Instance.profilePic = null;
        var again = new GameObject("avatar").AddComponent<Image>();
        FBManager.Instance.loadImgUser(again);
        Assert.True(Engine.RunUntil(() => again.sprite != null));
        Assert.True(File.Exists(OwnPicture));
    }

    [Fact]
    public void LogOutWipesTheProfileAndThePictureAndRestarts()
    {
        FB.Profile = new FacebookProfile { Id = "1001", FirstName = "Carla", LastName = "Diaz" };
        FBManager.Instance.ButtonLogin();
        Assert.True(RunUntilScene("Challenge"));
        Assert.True(Engine.RunUntil(() => File.Exists(OwnPicture)));
        var about = new GameObject("About").AddComponent<AboutBH>();
        // LogOut works on the logOut button, so a bare Button is attached before calling it.
        about.logOut = new GameObject("LogOut").AddComponent<Button>();

        about.LogOut();
        // Main is opened a second time here: once at launch and once after log-out.
        Assert.True(RunUntilSceneOpened("Main", 2));

        Assert.Equal(0, PersistentUserData.LoadUserData().mainId);
        Assert.False(gm.userData.isLogged);
        Assert.False(File.Exists(OwnPicture));
        Assert.Equal((int)STATUS.OFFLINE, server.Players[0].status);
        // The loading scene must show up after the first three loaded scenes, so log-out restarts
        // the game.
        Assert.Contains("LogoLoading", UnityEngine.SceneManagement.SceneManager.Loaded.Skip(3));

        // A new account with a null avatar must not write the picture file or upload an image,
        // even once the challenge list is built.
        Cloud.instance.SignUp("eva@mail.test", "pw", "Eva", null);
        Assert.True(RunUntilSceneOpened("Challenge", 2));
        ChallengeListTests.Build();
        Engine.Run(1f);
        Assert.False(File.Exists(OwnPicture));
        Assert.DoesNotContain("avatar", server.Players[1].imgSrc);
    }

    [Fact]
    public void PauseAndResumeReportTheStatusOnlyWithAServerId()
    {
        // Before any log-in there is no server id, so pausing sends no status request within half
        // a second.
        Cloud.instance.OnApplicationPause(true);
        Engine.Run(0.5f);
        Assert.DoesNotContain(WWW.Sent, r => r.Contains("/status"));

        server.Players.Add(new GameServer.Player { id = 1, email = "fay@mail.test", password = "pw", userToken = "t", imgSrc = "" });
        Cloud.instance.LogIn("fay@mail.test", "pw");
        Assert.True(RunUntilScene("Challenge"));
        Assert.True(Engine.RunUntil(() => server.Players[0].status == (int)STATUS.ONLINE));
        // Once logged in, pausing reports OFFLINE to the server and resuming reports ONLINE.
        Cloud.instance.OnApplicationPause(true);
        Assert.True(Engine.RunUntil(() => server.Players[0].status == (int)STATUS.OFFLINE));
        Cloud.instance.OnApplicationPause(false);
        Assert.True(Engine.RunUntil(() => server.Players[0].status == (int)STATUS.ONLINE));
    }
}
