/*
 * Hides the player's body and head meshes, found by tag, for waitingTime seconds while a 1-to-0
 * countdown runs on the time object, then reactivates them and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Invisible : MonoBehaviour
{
    public float waitingTime;
    public GameObject time;
    public GameObject cuerpo;
    public GameObject head;
    void Start()
    {
        // These tag lookups overwrite any cuerpo and head set in the inspector.
        cuerpo = GameObject.FindWithTag("bodyMesh");
        head = GameObject.FindWithTag("headMesh");
        StartCoroutine("PlayerInvisibled");

        iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", waitingTime, "easetype", "linear", "onupdate", "SetNewValue"));
    }

    IEnumerator PlayerInvisibled()
    {
        cuerpo.SetActive(false);
        head.SetActive(false);

        yield return new WaitForSeconds(waitingTime);

        cuerpo.SetActive(true);
        head.SetActive(true);
        Destroy(this.gameObject);
    }
}
