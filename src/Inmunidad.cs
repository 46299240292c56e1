/*
 * Lives for timeLife seconds while iTween runs a linear 1-to-0 countdown on the time object, then
 * destroys itself; its IItem methods are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Inmunidad : MonoBehaviour, IItem
{
    public int timeLife;
    public GameObject time;

    void Start()
    {

        StartCoroutine(Destroy());
        iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", timeLife, "easetype", "linear", "onupdate", "SetNewValue"));
    }

    public void GetObjects()
    {
    }

    public void DoAction()
    {
    }


    public IEnumerator Destroy()
    {
        yield return new WaitForSeconds(timeLife);
        // Removes the whole GameObject, not only this component.
        Destroy(this.gameObject);
    }
}
