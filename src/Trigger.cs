using UnityEngine;
public class Trigger : MonoBehaviour
{
    /// <summary>
    /// Reacts only to Player-tagged colliders up to the tutorial's heading step.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (Singleton<TutorialManager>.instance.pasoTuto <= TUTORIAL_STEP.PUNCH_HEADING && other.CompareTag("Player"))
        {
        }
    }
}
