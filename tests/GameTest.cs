using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine, a new GameManager and its own save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Engine.Reset();
        GameManager.instance = null;
        Firebase.Messaging.FirebaseMessaging.Reset();
        MNPopup.Shown.Clear();
        typeof(ActivateNotification).GetField("handlerFinished", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        lock (WWW.Sent) WWW.Sent.Clear();
        Facebook.Unity.FB.LogOut();
        Facebook.Unity.FB.Profile = null;
        Facebook.Unity.FB.Requests.Clear();
    }

    /// <summary>Plays the launch as the Player does: LogoLoading, then Empty.</summary>
    protected static void Launch()
    {
        Program.RegisterLaunchScenes();
        SceneManager.LoadScene("LogoLoading");
    }

    /// <summary>Runs frames until the scene is open and no loading is going on.</summary>
    protected static bool RunUntilScene(string scene) =>
        Engine.RunUntil(() => SceneManager.Loaded.LastOrDefault() == scene && !(ScreenManager.instance?.isLoading ?? false));

    /// <summary>Runs frames until the scene has opened the given number of times and no loading is going on.</summary>
    protected static bool RunUntilSceneOpened(string scene, int times) =>
        Engine.RunUntil(() => SceneManager.Loaded.Count(s => s == scene) == times) && RunUntilScene(scene);

    /// <summary>Runs frames until every request sent has been answered and its answer handled.</summary>
    protected static bool RunUntilAnswered()
    {
        bool answered = Engine.RunUntil(() => WWW.Pending == 0);
        Engine.Frame();
        return answered;
    }

    /// <summary>Logs the Facebook stand-in in with a profile of that id.</summary>
    protected static void LogInToFacebook(string id)
    {
        Facebook.Unity.FB.Profile = new Facebook.Unity.FacebookProfile { Id = id };
        Facebook.Unity.FB.LogInWithReadPermissions();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dataPath, true);
    }
}

/// <summary>A test that also has the game server stand-in, which every web request goes to.</summary>
public abstract class ServerTest : GameTest
{
    protected readonly GameServer server = GameServer.Start();
    readonly System.Net.HttpListener failing = new System.Net.HttpListener();

    protected ServerTest()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
    }

    /// <summary>From now on every web request gets this status and body, as from a server that fails.</summary>
    protected void AnswerEveryRequestWith(int status, string body)
    {
        var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        port.Start();
        var url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        failing.Prefixes.Add(url + "/");
        failing.Start();
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (failing.IsListening)
            {
                System.Net.HttpListenerContext ctx;
                try { ctx = await failing.GetContextAsync(); } catch { return; }
                ctx.Response.StatusCode = status;
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        });
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
    }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
        if (failing.IsListening) failing.Stop();
    }
}
