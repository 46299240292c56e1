using UnityEngine;
using System.Collections;

/// <summary>
/// Plant enemy that flags when the player is near and attacks when the player's attack object
/// enters.
/// </summary>
public class TriggerPlant : MonoBehaviour {
    private GameObject playerGO;
    public Animator myAnimator;
    public Collider2D ccKiller, ctAttack, ccSmash;
    private bool isSmashing;
    private Rigidbody2D rbPlayer;
    private bool isNear;
    public EnemyBH enemyBH;
	// Use this for initialization
	void Awake () {
        // The player may not exist yet, so it is searched for each frame until found.
        if(playerGO == null)
        {
            StartCoroutine(lookForPlayer());
        }
	}

    // Update is called once per frame
    void Update()
    {
        if (playerGO == null)
        {
            return;
        }
        float dBetween = playerGO.transform.position.x - transform.position.x;
        // Within 2.6 units the flag for that side is set; flags are only cleared once outside
        // range, and only by the plant that set them, so a far plant leaves a near one's flags.
        if (Mathf.Abs(dBetween)   < 2.6f)
        {
            isNear = true;
            if(dBetween > 0f)
            {
                PlayerMove.flagIsNearEnemyRight = true;
            }
            if(dBetween < 0f)
            {
                PlayerMove.flagIsNearEnemyLeft = true;
            }
        }
        else if (isNear)
        {
            isNear = false;
            PlayerMove.flagIsNearEnemyRight = false;
            PlayerMove.flagIsNearEnemyLeft = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            if(other.gameObject.name == "attack")
            {
                myAnimator.SetTrigger("attack");
            }

        }
    }

    public void doSmash()
    {
        ccSmash.enabled = false;
        ccKiller.enabled = false;
        ctAttack.enabled = false;
        // Slowed almost to a stop for the smash, then fully stopped after 1.5 seconds.
        enemyBH.speed = 0.0001f;
        myAnimator.SetTrigger("smash");
        StartCoroutine(smashEnemy());
    }

    IEnumerator smashEnemy()
    {
        yield return new WaitForSeconds(1.5f);
        isSmashing = false;
        enemyBH.speed = 0f;
    }

    IEnumerator lookForPlayer()
    {
        while(playerGO == null)
        {
            yield return null;
            playerGO = GameObject.FindGameObjectWithTag("MainPlayer");
        }
    }
}
