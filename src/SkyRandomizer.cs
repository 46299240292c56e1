/*
 * A BossItem leaving this trigger while falling sets the flag that starts BossController's massive
 * attack.
 */
using UnityEngine;

public class SkyRandomizer:MonoBehaviour {

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("BossItem"))
        {
            if (other.GetComponent<Rigidbody2D>().velocity.y < 0)
            {
                BossController.changedPosition = true;
            }
        }
    }


}
