using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlowPlayer : MonoBehaviour
{
    public float waitingTime;
    public float velocity;
    public float originalVelocity;
    public GameObject time;

    void Start()
    {
        StartCoroutine("PlayerSlowed");
        iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", waitingTime, "easetype", "linear", "onupdate", "SetNewValue"));
    }

    IEnumerator PlayerSlowed()
    {
        // Saves the scale for restoring later; velocity is a multiplier, e.g. 0.5 turns 2.0 into
        // 1.0.
        originalVelocity = PlayerMove.scaleScreenWorld;
        PlayerMove.scaleScreenWorld *= velocity;
        yield return new WaitForSeconds(waitingTime);
        PlayerMove.scaleScreenWorld = originalVelocity;
        Destroy(this.gameObject);
    }
}
