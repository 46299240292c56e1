/*
 * Plays the pick sound each time the animator enters this state.
 */
using UnityEngine;

public class PickPlayer : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        AudioController.Play(Settings.listAudios[AUDIOS.PICKME]);
    }
}   
