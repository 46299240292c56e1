/*
 * Runs a scene change behind a fading black cover, with a Loading scene shown for a minimum time.
 * A caller sets sceneName and then chargeLoading; the next Update starts LoadSceneAsync once and
 * clears the flag, and isLoading stays true until the cover is hidden again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenManager : Singleton<ScreenManager>
{
    [SerializeField]
    private FadeSprite m_blackScreenCover;

    [HideInInspector]
    public bool chargeLoading;
    [HideInInspector]
    public string sceneName;
    [HideInInspector]
    public bool isTraining;
    [HideInInspector]
    public bool isLoading;

    [HideInInspector]
    public XElement ScenarioACargar;

    [SerializeField]
    private float m_minDuration = 2f;

    private void Update()
    {
        if (chargeLoading)
        {
            StartCoroutine(LoadSceneAsync(sceneName));
            chargeLoading = false;


        }
    }

    public IEnumerator LoadSceneAsync(string sceneName)
    {
        isLoading = true;
        // The minimum wait below runs on scaled time, so a load started from a frozen end screen
        // (tutorial bet, rematch) would never finish without time running again.
        Time.timeScale = 1f;
        m_blackScreenCover.gameObject.SetActive(true);
        yield return StartCoroutine(m_blackScreenCover.FadeIn());
        yield return SceneManager.LoadSceneAsync("Loading");
        yield return StartCoroutine(m_blackScreenCover.FadeOut());

        // If the target loads in 0.5 s with the default 2 s, the loop below waits about 1.5 s
        // more; a slower load skips the wait.
        float endTime = Time.time + m_minDuration;

        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        while (Time.time < endTime)
        {
            yield return null;
        }

        yield return StartCoroutine(m_blackScreenCover.FadeIn());

        LoadingSceneManager.UnloadLoadingScene();

        yield return StartCoroutine(m_blackScreenCover.FadeOut());
        m_blackScreenCover.gameObject.SetActive(false);
        isLoading = false;
    }
}
