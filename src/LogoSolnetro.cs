/*
 * Grows the object to unit scale with an elastic ease, starting after delay and lasting time
 * seconds.
 */
using UnityEngine;

public class LogoSolnetro : MonoBehaviour {
    public float time, delay;
	void Start () {
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", time,"delay", delay, "easetype", iTween.EaseType.easeOutElastic));
	}
}
