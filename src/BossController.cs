/*
 * Drives the boss encounter through static flags that other components set and this component
 * polls in Update. bossSet starts the entry sequence, isAttackItemActive and isAttackItemActive2
 * each spawn one attack item, and changedPosition launches a burst of items. Boss health is a
 * static value reset to 1 whenever the GameManager reports Start, and the third and two-thirds
 * marks are derived from it. The handler subscription made in Awake is removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class BossController : Singleton<BossController> {

    //singleton
    GameManager gm;

    /// <summary>
    /// Shared across instances; MassiveAttack stops spawning once this is zero or less.
    /// </summary>
    public static float currentBossHealth = 0;    

    GameObject bosses;
    GameObject attackItem;
    Vector3 attackItemPosition;

    public float timeToShowMesh;
    public float timeToStartIdle;

    public float currentBossHealthThird;
    public float currentBossHealthTwoThirds;

    public Transform attackItemMouthPosition;

    public string audioCategory;
    public string[] idAudioBoss;

    public GameObject[] attackItems;
    public GameObject[] meshes;
    public GameObject attackItemEmpanha;
    public GameObject parentEmpanhar;

    //boss logic
    public Transform leftWall;
    public Transform rightWall;

    public static bool bossSet;
    public static bool bossIsDamaged;
    public static bool isAttackItemActive;
    public static bool isAttackItemActive2;
    public static bool changedPosition;

    public GameObject boss;
    public bool HasMoreMeshes;

    void Awake()
    {
        gm = GameManager.Instance;
        gm.handler += Gm_handler;

        // These objects are found by tag and by name, so they must exist when this component
        // wakes.
        parentEmpanhar = GameObject.FindGameObjectWithTag("UI");
        leftWall = GameObject.Find("wallLeft").transform;
        rightWall = GameObject.Find("wallRight").transform;
    }

    private void Gm_handler(GameState gs)
    {
        if(gs == GameState.Start)
        {
            currentBossHealth = 1;
            // With health reset to 1, this gives about 0.333, and the next line gives 0.667.
            currentBossHealthThird = currentBossHealth / 3;
            currentBossHealthTwoThirds = currentBossHealthThird + currentBossHealthThird;

            if (GamePlayBH.bossToInstantiate)
            {
                attackItemMouthPosition = GameObject.FindGameObjectWithTag("BossSpawner").transform;
            }
        }       
    }

    void Update()
    {
        // Clearing the flag right after starting the coroutine runs the entry sequence once per
        // request instead of every frame.
        if (bossSet)
        {
            StartCoroutine(Delay());
            bossSet = false;
        }

        if (isAttackItemActive)
        {
            InstantiateAttackItem();
        }

        if(isAttackItemActive2)
        {
            InstantiateAttackItem2();
        }

        if (changedPosition)
        {
            changedPosition = false;
            StartCoroutine(MassiveAttack());
        }
    }

    void InstantiateAttackItem()
    {
        // Clearing the flag first means one item per request: a random prefab is placed at the
        // mouth position with z forced to -1 and launched upward by an impulse of 40.
        isAttackItemActive = false;
        attackItemPosition = attackItemMouthPosition.position;
        attackItemPosition.z = -1f;
        attackItem = Instantiate(attackItems[UnityEngine.Random.Range(0, attackItems.Length)], attackItemPosition, Quaternion.identity);
        attackItem.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 40f), ForceMode2D.Impulse);
    }

    void InstantiateAttackItem2()
    {
        isAttackItemActive2 = false;
        attackItem = Instantiate(attackItemEmpanha, new Vector3(0f,1.9f,-6),Quaternion.identity, parentEmpanhar.transform);
        attackItem.transform.localScale = new Vector3(2.11456f, 2.11456f, 1);
        attackItem.GetComponent<Empanhar>().startTime = Time.time;
        attackItem.GetComponent<Empanhar>().startEmp = true;
    }

    void OnDestroy()
    {
        gm.handler -= Gm_handler;
    }

    IEnumerator MassiveAttack()
    {
        // The last spawned attackItem is moved to a random x between the walls, inset 0.2 on each
        // side. After half a second, up to nMassiveAttack new items follow at fresh random x
        // values, 0.5 s apart, reusing that item's y and z.
        Vector3 updatePosition = attackItem.transform.localPosition;
        updatePosition.x = UnityEngine.Random.Range(leftWall.position.x + 0.2f, rightWall.position.x - 0.2f);
        attackItem.transform.localPosition = updatePosition;

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < GamePlayBH.instance.levelSettings.nMassiveAttack; i++)
        {
            // The burst ends early once a level transition begins or boss health reaches zero.
            if (!GamePlayBH.instance.inTransition && (currentBossHealth > 0))
            {
                updatePosition.x = UnityEngine.Random.Range(leftWall.position.x + 0.2f, rightWall.position.x - 0.2f);
                attackItem = Instantiate(attackItems[UnityEngine.Random.Range(0, attackItems.Length)], updatePosition, Quaternion.identity);
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                break;
            }
        }
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(.2f);

        if (!HasMoreMeshes)
        {
            boss.GetComponent<Animator>().SetTrigger("enter");
        }
        else
        {
            // A boss with more meshes has two child animators, and both receive the trigger.
            boss.GetComponentsInChildren<Animator>()[0].SetTrigger("enter");
            boss.GetComponentsInChildren<Animator>()[1].SetTrigger("enter");
        }


        AudioController.Play(idAudioBoss[0]);

        yield return new WaitForSeconds(timeToShowMesh);
        foreach (GameObject go in meshes)
        {
            go.SetActive(true);
        }

        yield return new WaitForSeconds(timeToStartIdle);
        AudioController.Play(idAudioBoss[1]);

    }
}
