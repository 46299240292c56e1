/*
 * Drives the boss entrance state. Once normalized time passes the boss's timeRugido, it flags the
 * boss for instantiation one time. On exit it either signals the end of the intro in normal mode
 * or, in infinite mode, resets boss health and restarts the attack loop itself.
 */
using UnityEngine;

public class enterBoss : StateMachineBehaviour {
    bool notYet;
    Rex3d rex;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        notYet = true;
        // The Boss-tagged Rex3d is looked up on every entry, because OnStateUpdate reads its
        // threshold each frame.
        rex = GameObject.FindGameObjectWithTag("Boss").GetComponent<Rex3d>();
        
	}

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.normalizedTime >= rex.timeRugido && notYet)        
        {
            notYet = false;           
            GamePlayBH.bossToInstantiate = true;
        }
        
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        if (!GameManager.instance.isInfinite)
        {
            GamePlayBH.animBossFinish = true;
            
        }
        else
        {
            BossController bossController = GameObject.Find("SpawnBoss").GetComponent<BossController>();
            // Health is reset to 1, so the stored thirds become 1/3 and 2/3.
            BossController.currentBossHealth = 1;
            bossController.currentBossHealthThird = BossController.currentBossHealth / 3;
            bossController.currentBossHealthTwoThirds = bossController.currentBossHealthThird + bossController.currentBossHealthThird;

            if (GamePlayBH.bossToInstantiate)
            {
                // The mouth position is set only if the update step flagged instantiation;
                // otherwise it keeps its earlier value.
                bossController.attackItemMouthPosition = GameObject.FindGameObjectWithTag("BossSpawner").transform;
                
            }
            GamePlayBH.bossIsDead = false;
            TrexTriggerDown triggerDown= GameObject.Find("triggerDown").GetComponent<TrexTriggerDown>();
            // Mirrors TrexTriggerDown's Start handling: the trigger is closed and a first delay of
            // 9 to 11 s is drawn. EjecutaAtack's loop then exits at once unless the game is in
            // Play.
            triggerDown.col2D.enabled = false;
            triggerDown.randomAttackingTime = Random.Range(9, 12);
            triggerDown.EjecutaAtack();
            GamePlayBH.bossIntro = true;
        }       
    }
}
