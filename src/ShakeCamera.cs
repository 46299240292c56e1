/*
 * Shakes the attached GameObject through iTween each time it is enabled, with an amount of 2 on x
 * and y over one second.
 */
using System.Collections;
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{

    private void OnEnable()
    {
        shake();
    }
    private void shake()
    {
        Hashtable ht = new Hashtable();

        ht.Add("x", 2f);
        ht.Add("y", 2f);
        ht.Add("time", 1f);
        iTween.ShakePosition(gameObject, ht);
    }
}
