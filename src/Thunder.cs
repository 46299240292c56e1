/*
 * During Play, runs one lightning cycle at a time. When no cycle is active, Update starts one that
 * resets the scale and moves to a random x between -6 and 6. After a random 3 to 7 s wait it
 * pulses the animator's "Thunder" bool for one frame, then shows the sprite for 0.05 s after a
 * 0.05 s delay. Clearing isActive at the end lets the next Update start a new cycle. Leaving Play
 * stops new cycles but not one already running.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Thunder : MonoBehaviour {
    /// <summary>
    /// Guard so Update starts a new coroutine only after the previous cycle has fully finished in
    /// doRadiance.
    /// </summary>
    bool isActive;
    Animator animator;
    Transform rTransform;
    public SpriteRenderer imgThunder;

    #region SINGLETON
    GameManager gm;
    #endregion

    void Awake()
    {
        gm = GameManager.Instance;
    }


   void Start () 
    {
       rTransform = GetComponent<Transform>();
        animator = GetComponent<Animator>();
	}

    void Update()
    {
        if(gm.gameState != GameState.Play){            
            return;
        }

        if(isActive == false){
            StartCoroutine(activeThunder());
        }

    }
    
    IEnumerator activeThunder(){
        isActive = true;

        float timeWait = Random.Range(3f, 7f);
        float posX = Random.Range(-6f, 6f);
        float sizeX = Random.Range(0.1f, 1);

        rTransform.localScale = new Vector3(1, 2.9f, 1);
        rTransform.position = new Vector3(posX, rTransform.position.y, rTransform.position.z);

        yield return new WaitForSeconds(timeWait);
        animator.SetBool("Thunder",true);
        // Held for a single frame so the animator sees a one-shot pulse.
        yield return null;
        animator.SetBool("Thunder",false);

        StartCoroutine(doRadiance());
    }

    IEnumerator doRadiance(){
        yield return new WaitForSeconds(0.05f);
        imgThunder.enabled = true;
        yield return new WaitForSeconds(0.05f);
        imgThunder.enabled = false;
        // Cleared last, after the flash, so the next cycle cannot overlap this one.
        isActive = false;
    }

}
