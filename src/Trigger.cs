using UnityEngine;
public class Trigger : MonoBehaviour
{
    /// <summary>
    /// Reacts only to Player-tagged colliders while the tutorial step is 2 or lower.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (Singleton<TutorialManager>.instance.pasoTuto <= 2 && other.CompareTag("Player"))
        {
        }
    }
}
