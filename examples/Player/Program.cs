// Plays the Unity player's part: opens the first scene (LogoLoading), builds what scene Empty and the
// Loading scene hold at launch, then runs frames until the launch has settled, printing the scenes
// opened, the requests sent and the popups shown.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main()
    {
        RegisterLaunchScenes();
        SceneManager.LoadScene(Settings.listLevels[SCENES.LOGOLOADING]);
        bool settled = Engine.RunUntil(() =>
        {
            var last = SceneManager.Loaded.LastOrDefault();
            return last == Settings.listLevels[SCENES.MAIN]
                || last == Settings.listLevels[SCENES.FEED] && !ScreenManager.instance.isLoading;
        }, 60);
        Engine.Run(1f);
        Console.WriteLine("Ended in scene " + SceneManager.Loaded.LastOrDefault() + " (scenes opened: " + string.Join(" > ", SceneManager.Loaded) + ")");
        return settled ? 0 : 1;
    }

    /// <summary>What the launch scenes hold: LogoLoading, Empty (with the push banner prefab) and Loading.</summary>
    public static void RegisterLaunchScenes()
    {
        SceneManager.Register(Settings.listLevels[SCENES.LOGOLOADING], () => new GameObject("LogoLoading").AddComponent<LogoLoading>());
        SceneManager.Register(Settings.listLevels[SCENES.EMPTY], () =>
        {
            var loading = new GameObject("Loading");
            loading.AddComponent<DontDestroyOnLoad>();
            var screen = loading.AddComponent<ScreenManager>();
            var cover = new GameObject("FadeSprite");
            cover.transform.SetParent(loading.transform);
            cover.AddComponent<SpriteRenderer>().color = Color.black;
            Inspector.Set(screen, "m_blackScreenCover", cover.AddComponent<FadeSprite>());
            cover.SetActive(false);
            var banner = Engine.Prefab(new GameObject("PushNotification", typeof(Animator)));
            var push = banner.AddComponent<ActivateNotification>();
            push.animator = banner.GetComponent<Animator>();
            push.notify = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
            push.notify.transform.SetParent(banner.transform);
            loading.AddComponent<Cloud>().pushPrefab = banner;
            loading.AddComponent<Purchaser>();
            loading.AddComponent<ControlScenes>();
            new GameObject("Starting").AddComponent<Starting>();
        });
        SceneManager.Register("Loading", () => new GameObject("LoadingSceneManager").AddComponent<LoadingSceneManager>());
    }
}
