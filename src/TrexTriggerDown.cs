/*
 * Runs a boss's attack loop and its weak-point hit detection. A GameManager state handler resets
 * the boss on Start and starts the loop on Play. Each turn the loop waits a few seconds and then,
 * if the boss is idle, either makes one random stomp or low attack, or enters a tired phase that
 * enables this trigger and an indicator; the two alternate. A ball entering the trigger while
 * moving upward takes 0.34 off the shared boss health and updates the icon. It then plays either a
 * hit or, at zero, the death sequence, which clears the scene's obstacles. When hasMoreMeshes is
 * set, each animator change is copied to the head animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TrexTriggerDown : MonoBehaviour
{
    public bool hasMoreMeshes;
    public Animator trexAnim;
    public Animator trexAnimHead;
    public Sprite[] bossIcon;
    public SpriteRenderer icono;
    public GameObject particlesGolpe, indicador;
    private Rigidbody2D ballRB;
    private Vector3 startSizeIndicador;
    public CircleCollider2D col2D;
    private int cont = 1;
    /// <summary>
    /// Counts attacks since the last tired phase; at 1 the next idle turn becomes a tired phase and
    /// the count goes back to 0.
    /// </summary>
    private int rexCansadoCont;
    /// <summary>
    /// Seconds the loop waits before each turn; always a whole number because Random.Range is
    /// called with ints.
    /// </summary>
    public float randomAttackingTime;
    /// <summary>
    /// Stops a second Attack coroutine from running alongside the first when EjecutaAtack is called
    /// while the loop is alive.
    /// </summary>
    private bool isAttackActive;
    private GameManager gm;
    /// <summary>
    /// Set by the first counted hit and cleared when a tired phase begins, so each tired phase can
    /// deal damage once.
    /// </summary>
    private bool enterGolpe;
    private void Awake()
    {
        // Needs the GamePlayBH singleton and its ball, plus the GameManager instance for the
        // handler subscription that OnDestroy removes.
        ballRB = Singleton<GamePlayBH>.instance.ballGO.GetComponent<Rigidbody2D>();
        this.col2D = GetComponent<CircleCollider2D>();
        // Starts disabled; only the tired phase enables it, so the ball can hit the boss only
        // then.
        this.col2D.enabled = false;
        cont = 1;
        // Index 0 is the full-health icon; indices 1 to 3 are chosen on hits as health drops, so
        // bossIcon needs at least four sprites.
        icono.sprite = this.bossIcon[0];
        gm = GameManager.Instance;
        gm.handler += Gm_handler;
    }

    private void Gm_handler(GameState gs)
    {
        if (gs == GameState.Start)
        {
            // On Start the boss is marked alive, its trigger closed and the first delay drawn as
            // 9, 10 or 11 seconds.
            GamePlayBH.bossIsDead = false;
            this.col2D.enabled = false;
            StartCoroutine(this.setCollider());
            randomAttackingTime = Random.Range(9, 12);
        }
        else if (gs == GameState.Play)
        {
            // Play starts the loop; a repeat while it is running is ignored through
            // isAttackActive.
            this.EjecutaAtack();
        }
    }
    
    public void EjecutaAtack()
    {
        StartCoroutine(Attack());
    }

    IEnumerator Attack()
    {
        if (!isAttackActive)
        {
            isAttackActive = true;
            while (true)
            {
                // The state is checked only at the top of a turn, so a wait already underway
                // finishes and its action still runs if the boss is idle.
                if (gm.gameState != GameState.Play)
                    break;
                yield return new WaitForSeconds(randomAttackingTime);
                // When the boss is not idle, for example mid-stomp, the turn does nothing and the
                // same delay is reused.
                if (trexAnim.GetCurrentAnimatorStateInfo(0).IsName("idle"))
                {
                    // The next delay is 9 or 10 seconds because the int bound 11 is excluded; ran
                    // is 0 or 1.
                    randomAttackingTime = Random.Range(9, 11);
                    int ran = Random.Range(0, 2);
                    if (rexCansadoCont < 1)
                    {
                        rexCansadoCont++;
                        //ataca con el pisón
                        if (ran == 1)
                        {
                            AudioController.Play(Singleton<BossController>.instance.idAudioBoss[3]);
                            trexAnim.SetTrigger("stomp");
                            if (hasMoreMeshes)
                            {
                                trexAnimHead.SetTrigger("stomp");
                            }
                        }
                        else//ataca por abajo   

                        {
                            AudioController.Play(Singleton<BossController>.instance.idAudioBoss[4]);
                            trexAnim.SetTrigger("attack");
                            if (hasMoreMeshes)
                            {
                                trexAnimHead.SetTrigger("attack");
                            }
                        }
                    }
                    else
                    {
                        // Tired phase: re-arms damage, stops boss sound 1 and plays sound 5, and
                        // opens the hit window for tiredBossTime seconds.
                        enterGolpe = false;
                        this.rexCansadoCont = 0;
                        AudioController.Stop(Singleton<BossController>.instance.idAudioBoss[1]);
                        AudioController.Play(Singleton<BossController>.instance.idAudioBoss[5]);
                        trexAnim.SetBool("cansado", true);
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetBool("cansado", true);
                        }
                        this.col2D.enabled = true;
                        // Saved so the scale can be restored once any iTween animation on the
                        // indicator is stopped at the end of the phase.
                        this.startSizeIndicador = indicador.transform.localScale;
                        indicador.SetActive(true);
                        // A hit during this wait may already have closed the trigger and hidden
                        // the indicator; the lines below run anyway and set the same state.
                        yield return new WaitForSeconds(Singleton<GamePlayBH>.instance.levelSettings.tiredBossTime);
                        trexAnim.SetBool("cansado", false);
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetBool("cansado", false);
                        }
                        AudioController.Stop(Singleton<BossController>.instance.idAudioBoss[5]);
                        // Sound 1 is resumed only if a hit has not already restarted it and the
                        // boss did not die during the phase.
                        if (!AudioController.IsPlaying(Singleton<BossController>.instance.idAudioBoss[1]) && !GamePlayBH.bossIsDead)
                        {
                            AudioController.Play(Singleton<BossController>.instance.idAudioBoss[1]);
                        }
                        this.col2D.enabled = false;
                        iTween.Stop(indicador);
                        indicador.SetActive(false);
                        indicador.transform.localScale = startSizeIndicador;
                        indicador.transform.eulerAngles = Vector3.zero;
                    }
                }
            }
            // Reached after the loop breaks on a non-Play state, so a later Play can start a fresh
            // loop.
            isAttackActive = false;
        }
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ball")
        {
                // Counts only a ball moving upward, during Play, and once per tired phase, because
                // enterGolpe stays true until the next tired phase.
                if (ballRB.velocity.y > 0.0f && !enterGolpe && gm.gameState == GameState.Play) {
                    StartCoroutine(EjecutaPArticulaGolpe(other));
                    enterGolpe = true;
                    // From full health the hits give 0.66, 0.32 and -0.02, so the icons go 1, 2
                    // and 3 and the third hit kills.
                    BossController.currentBossHealth -= 0.34f;
                    if (BossController.currentBossHealth >= 0.65f)
                    {
                        icono.sprite = this.bossIcon[1];
                    }
                    else if (BossController.currentBossHealth >= 0.31f)
                    {
                        icono.sprite = this.bossIcon[2];
                    }
                    else
                    {
                        icono.sprite = this.bossIcon[3];
                    }
                    BossController.bossIsDamaged = true;
                    AudioController.Stop(Singleton<BossController>.instance.idAudioBoss[5]);
                    if (BossController.currentBossHealth <= 0f)
                    {
                        // Health is clamped to zero; bossIsDead also keeps the end of the tired
                        // phase from restarting sound 1.
                        BossController.currentBossHealth = 0f;
                        GamePlayBH.bossIsDead = true;
                        this.col2D.enabled = false;
                        trexAnim.SetBool("cansado", false);
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetBool("cansado", false);
                        }
                        AudioController.Stop(Singleton<BossController>.instance.idAudioBoss[1]);
                        AudioController.Play(Singleton<BossController>.instance.idAudioBoss[6]);
                        trexAnim.SetTrigger("dead");
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetTrigger("dead");
                        }
                    }
                    else
                    {
                        // Non-fatal hit: the tired pose is cut short, the hit animation plays and
                        // sound 1 resumes here instead of at the end of the phase.
                        this.col2D.enabled = false;
                        trexAnim.SetBool("cansado", false);
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetBool("cansado", false);
                        }
                        trexAnim.SetTrigger("hitDown");
                        if (hasMoreMeshes)
                        {
                            trexAnimHead.SetTrigger("hitDown");
                        }
                        AudioController.Play(Singleton<BossController>.instance.idAudioBoss[2]);
                        AudioController.Play(Singleton<BossController>.instance.idAudioBoss[1]);
                    }

                    // Closes the hit window at once in both branches; the tired phase's own ending
                    // still runs later.
                    this.col2D.enabled = false;
                    indicador.SetActive(false);
                    this.cont++;
                    // The scene is cleared only on the killing hit.
                    if (GamePlayBH.bossIsDead)
                        StartCoroutine(this.setTransition());
                }
        }
    }

    IEnumerator EjecutaPArticulaGolpe(Collider2D other)
    {
        // After 0.2 s the particles are placed wherever the ball's collider is then, not where it
        // struck.
        yield return new WaitForSeconds(0.2f);
        this.particlesGolpe.transform.position = other.transform.position;
        this.particlesGolpe.GetComponent<ParticleSystem>().Play();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the GameManager stops calling a destroyed component.
        gm.handler -= Gm_handler;
    }

    IEnumerator setTransition()
    {
        // Boss items and the parents of both obstacle tags are removed at once; every ball is
        // removed one second later.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("BossItem"))
        {
            Destroy(go);
        }

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("ObstacleUp"))
        {
            Destroy(go.transform.parent.gameObject);
        }

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("ObstacleDown"))
        {
            Destroy(go.transform.parent.gameObject);
        }
        yield return new WaitForSeconds(1f);
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Ball"))
        {
            Destroy(go);
        }
    }
    IEnumerator setCollider()
    {
        yield return new WaitForSeconds(1f);
    }
}
