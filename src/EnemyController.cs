/*
 * Respawns one enemy on a random side and flashes a warning sprite on that side.
 * DelayEnemyMovement is called on GameManager state changes, by EnemyBH after a hard-shot hit, and
 * every frame in Play or Tutorial while the enemy's speed is 0. When destroyEnemie is set, it
 * destroys the enemy's parent; otherwise it calls EnemyReposition. Repositioning places the enemy
 * at one of two child spawn points, restores its speed from the level settings, reattaches a
 * dropped item and re-enables its colliders.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour 
{
    Coroutine currentAlert;

    //enemy
    public EnemyBH enemyBH;
	public GameObject enemy;
	
	//spawn points
	Transform leftSpawnTransform;
	Transform rightSpawnTransform;


	//singleton
    GameManager gm;

    public SpriteRenderer imgAlertRight;
    public SpriteRenderer imgAlertLeft;

    public bool destroyEnemie;

    void Awake()
    {
        gm = GameManager.Instance;
        gm.handler += HandlechangeHandler;
    }
    
	void Start()
    {
        //get spawem data points
        leftSpawnTransform = transform.GetChild(0).GetComponent<Transform>();
        rightSpawnTransform = transform.GetChild(1).GetComponent<Transform>();
    }
	
	void Update()
    {
        if (gm.gameState==GameState.Play || gm.gameState==GameState.Tutorial)
        {
            // A stopped enemy, whose speed EnemyBH sets to 0 at the UpwardCollider, is respawned
            // on the next frame.
            if (enemy!=null && enemyBH.speed==0)
            {
                DelayEnemyMovement();
            }
        }
    }

    void HandlechangeHandler(GameState gs)
    {
        if (gs == GameState.Play || gm.gameState == GameState.Tutorial)
        {
            DelayEnemyMovement();
        }
    }

    public void DelayEnemyMovement()
    {
        if (destroyEnemie)
        {
            AudioController.Stop(enemy.GetComponent<EnemyBH>().idleVolador);
            Destroy(enemy.transform.parent.gameObject);
        }
        else
        {
            if (enemy != null)
            {
                EnemyReposition();
            }
        }
    }

    public void  EnemyReposition()
    {
        if (enemyBH.isUpEnemy && !AudioController.IsPlaying(enemyBH.idleVolador))
        {
            AudioController.Play(enemyBH.idleVolador);
        }

        // Range(0, 51) yields 0–50, so 26 values send the enemy left and 25 send it right, giving
        // nearly even odds.
        var x = UnityEngine.Random.Range(0, 51);
        if (x >= 0 && x <= 25)
        {
            enemy.transform.position = leftSpawnTransform.position;
            enemy.transform.rotation = new Quaternion(0, 180, 0, 0);
            enemy.transform.localScale = new Vector3(2, 2, 2);

            if (imgAlertLeft)
            {
                // Only one alert blinks at a time: the running one is stopped and the opposite
                // sprite hidden before the new one starts.
                if (currentAlert != null)
                {
                    StopCoroutine(currentAlert);
                }
                imgAlertRight.enabled = false;
                currentAlert = StartCoroutine(alert(imgAlertLeft));
            }
        }
        else
        {
            enemy.transform.position = rightSpawnTransform.position;
            enemy.transform.rotation = Quaternion.identity;
            enemy.transform.localScale = new Vector3(2, 2, -2);

            if (imgAlertRight)
            {
                if (currentAlert != null)
                {
                    StopCoroutine(currentAlert);
                }
                imgAlertLeft.enabled = false;
                currentAlert = StartCoroutine(alert(imgAlertRight));
            }
        }

        if (enemyBH.elementToShoot)
        {
            enemyBH.speed = GamePlayBH.instance.levelSettings.speedItemUp;
        }
        else
        {
            enemyBH.speed = GamePlayBH.instance.levelSettings.speedItemDown;
        }

        //reposicioon item dropped
        if (enemyBH.isItemDrop)
        {
            // A zero saved position is taken to mean the item was never dropped, so there is
            // nothing to restore.
            if (enemyBH.startTransformPosition != Vector3.zero)
            {
                print("reacomoda");
                enemyBH.rb.gravityScale = 0;
                enemyBH.rb.velocity = Vector2.zero;
                enemyBH.rb.simulated = false;
                enemyBH.rb.transform.parent = enemyBH.parent;
                enemyBH.rb.transform.localPosition = enemyBH.startTransformPosition;
                enemyBH.rb.transform.localEulerAngles = enemyBH.startTransformRotation;
                enemyBH.myAnimator.SetTrigger("Restart");
            }
        }

        if (enemyBH.ccKiller)
        {
            enemyBH.ccKiller.enabled = true;
            enemyBH.ctAttack.enabled = true;
            enemyBH.ccSmash.enabled = true;
            enemyBH.myAnimator.SetTrigger("go");
        }

        enemy.SetActive(true);
    }

    void OnDestroy()
    {
        gm.handler -= HandlechangeHandler;
    }

    IEnumerator alert(SpriteRenderer img)
    {
        // The blink interval shrinks as the level's speedItemDown grows; for example, speed 1
        // gives 0.9 - (0.2 + 0.0625) = 0.6375 s.
        var wait = 0.9f - ((GamePlayBH.instance.levelSettings.speedItemDown - 0.5f) * 0.4f + ((float)Math.Sqrt(GamePlayBH.instance.levelSettings.speedItemDown) / 16f));

        for (var i=0; i <= 12; i++)
        {

            AudioController.Play(Settings.listAudios[AUDIOS.WARNING]);
            img.enabled = true;
            yield return new WaitForSeconds(wait);

            img.enabled = false;
            yield return new WaitForSeconds(wait);

            // Each of the 13 blinks shortens both the on and off times to two thirds of the
            // previous value, so 0.6375 becomes 0.425 and then about 0.283.
            wait = (wait / 3) * 2;
        }
    }
}
