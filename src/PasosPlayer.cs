/*
 * Plays the footsteps sound while the animator is in this state and stops it when the state is
 * left.
 */
using UnityEngine;

public class PasosPlayer : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.PASOS]);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AudioController.Stop(Settings.listAudios[AUDIOS.PASOS]);
    }
}
