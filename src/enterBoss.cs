using UnityEngine;

/// <summary>
/// Boss intro: flags spawning at the roar time and, in infinite mode, resets the boss and its
/// attack loop on exit.
/// </summary>
public class enterBoss : StateMachineBehaviour {
    bool notYet;
    Rex3d tempR;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        notYet = true;
        tempR = GameObject.FindGameObjectWithTag("Boss").GetComponent<Rex3d>();
        
	}

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The notYet latch makes this fire once per state entry even though the update runs every
        // frame.
        if(stateInfo.normalizedTime >= tempR.timeRugido && notYet)        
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
            BossController b = GameObject.Find("SpawnBoss").GetComponent<BossController>();
            // Infinite mode restarts at full health; thirds are 0.333 and 0.667.
            BossController.currentBossHealth = 1;
            b.currentBossHealthThird = BossController.currentBossHealth / 3;
            b.currentBossHealthTwoThirds = b.currentBossHealthThird + b.currentBossHealthThird;

            if (GamePlayBH.bossToInstantiate)
            {
                b.attackItemMouthPosition = GameObject.FindGameObjectWithTag("BossSpawner").transform;
                
            }
            GamePlayBH.bossIsDead = false;
            TrexTriggerDown t1= GameObject.Find("triggerDown").GetComponent<TrexTriggerDown>();
            t1.col2D.enabled = false;
            // Same first wait range as at game start: 9 to 11 seconds.
            t1.randomAttackingTime = Random.Range(9, 12);
            t1.EjecutaAtack();
            GamePlayBH.bossIntro = true;
        }       
    }
}
