using System.Collections;
using UnityEngine;

/// <summary>
/// Black cover of the scene changes. ScreenManager runs FadeIn (clear to opaque) and FadeOut
/// (opaque to clear) as coroutines; unscaled time keeps them moving while the game is paused.
/// </summary>
public class FadeSprite : MonoBehaviour
{
    [SerializeField]
    private float m_duration = 0.5f;

    private SpriteRenderer m_renderer;

    public IEnumerator FadeIn()
    {
        return Fade(0f, 1f);
    }

    public IEnumerator FadeOut()
    {
        return Fade(1f, 0f);
    }

    private IEnumerator Fade(float from, float to)
    {
        if (m_renderer == null)
        {
            m_renderer = GetComponent<SpriteRenderer>();
        }
        float t = 0f;
        while (t < m_duration)
        {
            t += Time.unscaledDeltaTime;
            SetAlpha(Mathf.Lerp(from, to, t / m_duration));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        Color c = m_renderer.color;
        c.a = alpha;
        m_renderer.color = c;
    }
}
