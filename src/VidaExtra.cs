/*
 * Adds one life as soon as it starts, passes the new count to setLives, and destroys itself after
 * timeLife seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VidaExtra : MonoBehaviour, IItem
{
    public int timeLife;

    void Start()
    {
        // GetObjects is empty, so only DoAction has an effect here.
        GetObjects();
        DoAction();
        StartCoroutine(Destroy());
    }

    public void GetObjects()
    {
    }

    public void DoAction()
    {
        GamePlayBH.instance.lives++;
        GamePlayBH.instance.setLives(GamePlayBH.instance.lives);
    }


    public IEnumerator Destroy()
    {
        yield return new WaitForSeconds(timeLife);
        Destroy(this.gameObject);
    }
}
