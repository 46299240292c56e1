/*
 * Moves an enemy horizontally at speed during Play or Tutorial and makes it act once as it passes
 * a random x point. It either spawns elementToShoot or, for an item-drop enemy, detaches its held
 * rigidbody so gravity drops it. EnemyController reads the stored parent, local position and
 * rotation to reattach that item, and it sets speed again when it respawns the enemy. A ball hit
 * on a hard shot plays a dust effect and asks the controller to reposition the enemy; any other
 * ball hit knocks the ball sideways. Hitting the UpwardCollider stops the enemy and picks a new
 * shot point.
 */
using UnityEngine;
using System.Collections;

public class EnemyBH : MonoBehaviour 
{
    //rigidbody obstacle
    Rigidbody2D obstacleRb;

    //speed to move obstacle
    public float speed;

    //if is up enemy, load in editor
    public GameObject elementToShoot;
    public Animator myAnimator;
    public EnemyController spawn;
    public Transform shotElementSpawnPoint;
    public bool hasRoar;
    public bool isUpEnemy;

    //if is item Drop
    public bool isItemDrop;
    public Rigidbody2D rb;
    public Vector3 startTransformPosition = new Vector3();
    public Vector3 startTransformRotation = new Vector3();
    public Transform parent;
    public Collider2D ccKiller;
    public Collider2D ctAttack;
    public Collider2D ccSmash;

    //boundaries
    Transform leftBorder;
    Transform rightBorder;

    //others
    float pointShoot;
    /// <summary>
    /// Half-width of the window around pointShoot; for example, pointShoot 1.0 fires anywhere
    /// between x 0.8 and 1.2.
    /// </summary>
    float space2shoot = 0.2f;
    bool hasShot;

    //singleton
    GameManager gm;

    //hit bounce
    public GameObject goHitBounce;
    //audio
    public string golpeVolador;
    public string idleVolador;
    Transform transformHB;
    ParticleSystem psHB;
    float calculate = 0.05f;

    void Awake()
    {
        gm = GameManager.instance;
    }

    void Start()
    {       
        if (isUpEnemy)
        {
            AudioController.Play(idleVolador);
        }

        //Hit bounce
        goHitBounce = GameObject.Find("Dust_Enemy");
        transformHB = goHitBounce.GetComponent<Transform>();
        psHB = goHitBounce.GetComponentInChildren<ParticleSystem>();

        //get ref to rigidbody
        obstacleRb = GetComponent<Rigidbody2D>();

        //get boundaries
        leftBorder = GameObject.FindWithTag("LeftWall").transform;
        rightBorder = GameObject.FindWithTag("RightWall").transform;
        

        //get a point to shot
        pointShoot = Random.Range(leftBorder.position.x + 0.2f, rightBorder.position.x - 0.2f);
        

        if (hasRoar)
        {
            StartCoroutine(Roar());
        }
    }

    void FixedUpdate()
    {
        if (gm.gameState == GameState.Play || gm.gameState == GameState.Tutorial)
        {
            //move obstacle
            obstacleRb.velocity = new Vector2(-transform.right.x * speed, 0);

            //if is up enemy
            if (elementToShoot)
            {
                if (transform.position.x <= (pointShoot+ space2shoot))
                {
                    if (transform.position.x >= (pointShoot - space2shoot))
                    {
                        Shoot();
                    }
                }
            }
        }
    }

    void Shoot()
    {
        // hasShot makes the action happen once per pass, even though the window spans several
        // physics steps.
        if (!hasShot)
        {
            myAnimator.SetTrigger("shoot");
            if (!isItemDrop)
            {
                Instantiate(elementToShoot, new Vector2(shotElementSpawnPoint.position.x, shotElementSpawnPoint.position.y), Quaternion.identity);
            }
            else
            {
                // The held item's local pose and parent are saved before unparenting so that
                // EnemyReposition can restore them.
                startTransformPosition = rb.transform.localPosition;
                startTransformRotation = rb.transform.localEulerAngles;

                parent = rb.transform.parent;
                rb.transform.parent = null;
                rb.simulated = true;
                rb.gravityScale = 1f;

            }
            hasShot = true;
        }
    }

    IEnumerator Roar()
    {
        while(true)
        {
            yield return new WaitForSeconds(5);
            myAnimator.SetTrigger("roar");
        }
    }

    //hit bounce
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.tag == "Ball")
        {
            if (GamePlayBH.instance.isHardShot)
            {

                AudioController.Play(golpeVolador);

                transformHB.position = new Vector3(other.transform.position.x, other.transform.position.y, other.transform.position.z);
                psHB.Play();
                spawn.DelayEnemyMovement();
            }else
            {
                // Range(0, 10) yields 0–9. Values 5–9 push the ball toward -x and values 0–4
                // toward +x, each with an upward impulse of 4.
                var rdm = Random.Range(0, 10);
               

                if (rdm >= 5)
                {
                    rdm = -1;
                }
                else
                {
                    rdm = 1;
                }

                Rigidbody2D ballRb = other.gameObject.GetComponent<Rigidbody2D>();
                ballRb.AddForce(new Vector2(rdm, 4f), ForceMode2D.Impulse);

                AudioController.Play(Settings.listAudios[AUDIOS.BALON]);
            }
        }

        if (other.collider.CompareTag("UpwardCollider"))
        {
            //make Enemy stop
            speed = 0;

            //get a point to shot
            pointShoot = Random.Range(leftBorder.position.x + 0.2f, rightBorder.position.x - 0.2f);
            hasShot = false;
        }
    }
}
