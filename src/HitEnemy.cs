using UnityEngine;

/// <summary>
/// Plays the configured hit sound when this state is entered.
/// </summary>
public class HitEnemy : StateMachineBehaviour {
    public string hitEnemy;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Play(hitEnemy);
    }
}
