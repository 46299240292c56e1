using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlowPlayer : MonoBehaviour
{
    public float waitingTime;
    public float velocity;
    public float originalVelocity;
    public GameObject time;
    static SlowPlayer active;

    void Start()
    {
        StartCoroutine("PlayerSlowed");
        iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", waitingTime, "easetype", "linear", "onupdate", "SetNewValue"));
    }

    IEnumerator PlayerSlowed()
    {
        // Saves the scale for restoring later; velocity is a multiplier, e.g. 0.5 turns 2.0 into
        // 1.0. A slow taken while another is active keeps that one's saved scale, and only the
        // last one taken restores it.
        originalVelocity = active != null ? active.originalVelocity : PlayerMove.scaleScreenWorld;
        active = this;
        PlayerMove.scaleScreenWorld *= velocity;
        yield return new WaitForSeconds(waitingTime);
        if (active == this)
            PlayerMove.scaleScreenWorld = originalVelocity;
        Destroy(this.gameObject);
    }
}
