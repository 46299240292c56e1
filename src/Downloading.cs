/*
 * Spins its object about the z axis forever, one linear turn per second, using iTween.
 */
using UnityEngine;

public class Downloading : MonoBehaviour {
    // Use this for initialization
    void Start () {
        iTween.RotateBy(gameObject, iTween.Hash("z", -1, "time", 1, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
    }
}
