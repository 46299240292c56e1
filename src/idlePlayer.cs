using UnityEngine;

/// <summary>
/// Idle sound plays for exactly as long as the idle state is active.
/// </summary>
public class idlePlayer : StateMachineBehaviour {
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.IDLE]);
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Stop(Settings.listAudios[AUDIOS.IDLE]);
    }

   
}
