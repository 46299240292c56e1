/*
 * Groups scene-level tests of services and small scene parts: Firebase token registration and push
 * banners, localisation, a countdown label, an event carousel, a picked gallery image, the About
 * scene and two sample scripts. Each test advances the Engine by frames or seconds and then reads
 * the resulting Unity objects, saved data or the test server's records. Tests that change a global
 * setting restore it in a finally block, so later tests start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PushNotificationTests : ServerTest
{
    [Fact]
    public void TheTokenIsRegisteredAfterLogInAndMessagesShowOneAfterAnotherInOneBanner()
    {
        Launch();
        Assert.True(RunUntilScene("Main"));
        // A token raised before login is saved locally at once; after login it is expected on the
        // server with player 1 and country English.
        FirebaseMessaging.RaiseToken("device-1");
        Assert.Equal("device-1", PersistentUserData.LoadUserData().tokenFirebase);

        server.Players.Add(new GameServer.Player { id = 1, email = "bo@mail.test", password = "pw", name = "Bo", userToken = "tok1", imgSrc = server.Url + "/images/default.png" });
        Cloud.instance.LogIn("bo@mail.test", "pw");
        Assert.True(Engine.RunUntil(() => server.Devices.Count == 1));
        Assert.Equal((1, "device-1", "English"), (server.Devices[0].player_id, server.Devices[0].token, server.Devices[0].country));
        Assert.Equal("device-1", PersistentUserData.LoadUserData().tokenFirebase);

        // The vibration count is read first because each message is expected to vibrate once, two
        // in all.
        int vibrations = Handheld.Vibrations;
        FirebaseMessaging.RaiseMessage(new Dictionary<string, string> { ["msg"] = "You were challenged" });
        FirebaseMessaging.RaiseMessage(new Dictionary<string, string> { ["msg"] = "You won" });
        // Two messages give a single banner: the second text is expected to show only after the
        // animator enters Finish.
        var banners = UnityEngine.Object.FindObjectsOfType<ActivateNotification>();
        var banner = Assert.Single(banners);
        Assert.Equal("You were challenged", banner.notify.text);
        Assert.True(banner.animator.GetBool("incoming-push"));

        banner.animator.EnterState("Finish");
        Assert.True(Engine.RunUntil(() => banner.notify.text == "You won"));
        // Entering New State for one frame is expected to clear push-finish; with no message left,
        // the next Finish is expected to destroy the banner.
        banner.animator.EnterState("New State");
        Engine.Frame();
        Assert.False(banner.animator.GetBool("push-finish"));
        banner.animator.EnterState("Finish");
        Assert.True(Engine.RunUntil(() => !banner));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ActivateNotification>());
        Assert.Equal(vibrations + 2, Handheld.Vibrations);

        // After logging out and in as Cy, the same device token is expected to be registered again
        // for player 2, and a new message gets a new single banner.
        Cloud.instance.LogOut();
        Assert.True(RunUntilSceneOpened("Main", 2));
        server.Players.Add(new GameServer.Player { id = 2, email = "cy@mail.test", password = "pw", name = "Cy", userToken = "tok2", imgSrc = server.Url + "/images/default.png" });
        Cloud.instance.LogIn("cy@mail.test", "pw");
        Assert.True(Engine.RunUntil(() => server.Devices.Any(d => d.player_id == 2 && d.token == "device-1")));
        FirebaseMessaging.RaiseMessage(new Dictionary<string, string> { ["msg"] = "Welcome, Cy" });
        Assert.Equal("Welcome, Cy", Assert.Single(UnityEngine.Object.FindObjectsOfType<ActivateNotification>()).notify.text);
    }
}

public class LocalisationTests : GameTest
{
    [Fact]
    public void TextsComeFromTheSystemLanguageAndAChangedLanguageIsKept()
    {
        Launch();
        Assert.True(RunUntilScene("Main"));
        // The language is restored to English in finally so later tests are not run in Portuguese.
        Application.systemLanguage = SystemLanguage.Portuguese;
        try
        {
            LocalizeProForThisScene texts = null;
            Engine.Build(() =>
            {
                var title = new GameObject("title").AddComponent<TextMeshProController>();
                texts = new GameObject("Localize").AddComponent<LocalizeProForThisScene>();
                texts.arrayTextsToChange = new[] { title };
                texts.arrayDataFortexts = new[] { "title" };
                texts.myScene = SCENES.FEED;
            });
            // One frame lets the texts be applied: the key title for the FEED scene is expected to
            // read Notícias in Portuguese and to save PT as the language.
            Engine.Frame();
            var text = texts.arrayTextsToChange[0].GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("Notícias", text.text);
            Assert.Equal("PT", PersistentUserData.LoadUserData().language);

            // Changing the language is expected to rewrite the text at once and to save EN.
            texts.ChangeLanguage("EN");
            Assert.Equal("Feed", text.text);
            Assert.Equal("EN", PersistentUserData.LoadUserData().language);
        }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }
}

public class ScenePartTests : GameTest
{
    [Fact]
    public void ALifeTimeCountsDownAcrossAnHourAndAMinuteToZero()
    {
        var label = new GameObject("life_time").AddComponent<TMPro.TextMeshProUGUI>();
        label.gameObject.AddComponent<TimeCounter>();
        label.text = "01:00:01";
        // With 0.5-second frames, 1.5 s takes 01:00:01 to 00:59:59 across the hour, 59 s more
        // takes it a minute lower, and 3600 s more is expected to stop at 00:00:00 rather than go
        // below zero.
        Engine.FrameLength = 0.5f;
        try
        {
            Engine.Run(1.5f);
            Assert.Equal("00:59:59", label.text);
            Engine.Run(59);
            Assert.Equal("00:58:59", label.text);
            Engine.Run(3600);
            Assert.Equal("00:00:00", label.text);
        }
        finally { Engine.FrameLength = 1f / 30f; }
    }

    [Fact]
    public void TheEventCarouselMovesOneSlideAnIntervalAfterASwipeDuringItsMove()
    {
        var slides = new GameObject("slides", typeof(RectTransform));
        for (int i = 0; i < 3; i++) TestScene.Child(slides.transform, "slide" + i);
        var scroll = new GameObject("eventos").AddComponent<UnityEngine.UI.ScrollRect>();
        scroll.content = (RectTransform)slides.transform;
        var carousel = scroll.gameObject.AddComponent<ScrollEvents>();
        carousel.scrollRect = scroll;
        carousel.childCount = 3;
        // Each dot is the parent of a child named on; the test reads that child to see which dot
        // is lit.
        carousel.indexes = Enumerable.Range(0, 3).Select(i => TestScene.Child(TestScene.Child(null, "dot" + i).transform, "on").transform.parent.gameObject).ToList();
        carousel.ArmaEventScroll();
        // 4.1 s after ArmaEventScroll, the carousel is expected to have moved one slide.
        Engine.Run(4.1f);
        Assert.Equal(1, carousel.index);
        // A single frame of leftward velocity acts as a swipe; after 4.2 s more the index is
        // expected to be 2, one slide on, with the third dot lit.
        scroll.velocity = new Vector2(-50, 0);
        Engine.Frame();
        scroll.velocity = Vector2.zero;
        Engine.Run(4.2f);
        Assert.Equal(2, carousel.index);
        Assert.True(carousel.indexes[2].transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void APickedPngIsShownOnAQuadWithItsAspectForFiveSeconds()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var picker = new GameObject("Picker").AddComponent<PickImage>();
        picker.PickImageMy(512);
        // With no picked path set, picking is expected to create no Quad.
        Assert.Null(GameObject.Find("Quad"));

        NativeGallery.PickedPath = System.IO.Path.Combine(dataPath, "photo.png");
        // An 800 by 600 PNG is expected on a quad scaled (1, 0.75, 1), since 600 / 800 = 0.75,
        // with its texture named after the file without extension.
        System.IO.File.WriteAllBytes(NativeGallery.PickedPath, new Texture2D(800, 600).EncodeToPNG());
        try { picker.PickImageMy(512); }
        finally { NativeGallery.PickedPath = null; }
        var quad = GameObject.Find("Quad");
        Assert.Equal(new Vector3(1, 0.75f, 1), quad.transform.localScale);
        Assert.Equal("photo", quad.GetComponent<Renderer>().material.mainTexture.name);
        // The quad is expected to still exist after 4.5 s and to be gone at 5.5 s.
        Engine.Run(4.5f);
        Assert.True(quad);
        Engine.Run(1);
        Assert.False(quad);
    }
}

public class AboutTests : ListTests
{
    [Fact]
    public void TheLogOutButtonShowsOnlyToALoggedInPlayerAndPagesOpen()
    {
        AboutBH about = null;
        SceneManager.Register("About", () =>
        {
            about = new GameObject("About").AddComponent<AboutBH>();
            about.logOut = TestScene.Child(about.transform, "logOut").AddComponent<UnityEngine.UI.Button>();
        });
        ControlScenes.instance.GoToAbout();
        // Before any sign-up the log-out button is expected hidden, and OpenPage is expected to
        // open the given URL.
        Assert.True(RunUntilScene("About") && Engine.RunUntil(() => !about.logOut.gameObject.activeSelf));
        about.OpenPage("https://example.org/terms");
        Assert.Equal("https://example.org/terms", Application.OpenedUrls.Last());

        // Once a player is signed up, reopening About is expected to show the log-out button after
        // one frame.
        SignUp("Ana", 0);
        ControlScenes.instance.GoToAbout();
        Assert.True(RunUntilSceneOpened("About", 2));
        Engine.Frame();
        Assert.True(about.logOut.gameObject.activeSelf);
    }
}

public class SampleTests : GameTest
{
    [Fact]
    public void Benchmark03SpawnsItsLabelsAndPaySendsAnUnpaidCanvasPayment()
    {
        foreach (var type in new[] { 0, 1 })
        {
            // Spawn types 0 and 1 are each run with three NPCs; one is expected to give three
            // TextMeshPro objects and the other three TextMesh labels reading @.
            var bench = new GameObject("Benchmark").AddComponent<TMPro.Examples.Benchmark03>();
            bench.SpawnType = type;
            bench.NumberOfNPC = 3;
            bench.TheFont = new Font();
            Engine.Frame();
        }
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>().Length);
        var meshes = UnityEngine.Object.FindObjectsOfType<TextMesh>();
        Assert.Equal(3, meshes.Length);
        Assert.All(meshes, m => Assert.Equal("@", m.text));

        // Pay is looked up by name in the Game assembly; Typed and Pressed feed the console's GUI
        // fields, so sending OnGUI runs Call Pay with the typed product, expected as quantity 1
        // and false.
        var pay = (Facebook.Unity.Example.ConsoleBase)new GameObject("Pay").AddComponent(Type.GetType("Facebook.Unity.Example.Pay, Game"));
        pay.Typed["Product: "] = "https://example.org/coins.html";
        pay.Pressed.Add("Call Pay");
        pay.SendMessage("OnGUI");
        Assert.Equal(("https://example.org/coins.html", 1, false), Facebook.Unity.FB.Payments.Last());
        Assert.Empty(Engine.Exceptions);
    }
}
