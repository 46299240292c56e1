using UnityEngine;

/// <summary>
/// Raises the second attack item flag once, 10% into the state.
/// </summary>
public class TimeToAttack2 : StateMachineBehaviour {

    bool notYet;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        notYet = true;
        
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime>=0.1f && notYet)
        {
            notYet = false;
            BossController.isAttackItemActive2 = true;
        }

    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
            
    }
}
