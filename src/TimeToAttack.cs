using UnityEngine;

/// <summary>
/// Raises the attack item flag once, at the boss's configured point in the animation.
/// </summary>
public class TimeToAttack : StateMachineBehaviour
{

    bool notYet;
    Rex3d rex;
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        notYet = true;
        // Requires an object tagged Boss carrying Rex3d on every entry.
        rex = GameObject.FindGameObjectWithTag("Boss").GetComponent<Rex3d>();
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // normalizedTime passes 1 on looping states, so the latch keeps it to once per entry.
        if(stateInfo.normalizedTime >= rex.timeAttack && notYet)        
        {
            notYet = false;
            BossController.isAttackItemActive = true;            
        }
        	
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
               
	}
}
