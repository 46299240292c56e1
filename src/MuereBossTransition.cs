/*
 * Once the state passes 80 percent of its normalized time, triggers the gameplay transition
 * effect, only once per entry thanks to the notYet flag.
 */
using UnityEngine;

public class MuereBossTransition : StateMachineBehaviour {

    bool notYet;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        notYet = true;
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime >= 0.8f && notYet)
        {
            notYet = false;
            Singleton<GamePlayBH>.instance.EfectoTransicion();
        }

    }
}
