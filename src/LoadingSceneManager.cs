using UnityEngine;

/// <summary>
/// Call UnloadLoadingScene() when a scene needs to hide the Loading scene.
/// </summary>
public class LoadingSceneManager : Singleton<LoadingSceneManager>
{
    /// <summary>
    /// Mathod that completely unloads the Loading scene.
    /// </summary>
    public static void UnloadLoadingScene()
    {
        // Get rid of the Loading object.
        Destroy(instance.gameObject);
    }
}
