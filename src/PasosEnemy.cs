using UnityEngine;

/// <summary>
/// Plays the configured sound while in the state and stops it on exit.
/// </summary>
public class PasosEnemy : StateMachineBehaviour {
    public string enemyAudio;
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Play(enemyAudio);
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Stop(enemyAudio);
    }
}
