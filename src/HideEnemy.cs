/*
 * Animator state behaviour that acts once its state is halfway through. It shrinks the enemy held
 * by the EnemyController on the spawn-point object and moves it to (0, -9, 0). On exit it finishes
 * the tutorial's boss-defeat step.
 */
using UnityEngine;

public class HideEnemy : StateMachineBehaviour {
    bool notYet;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reset on each entry so the halfway action runs once per play of the state rather than on
        // every frame after 0.5.
        notYet = true;        
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(stateInfo.normalizedTime >= 0.5f && notYet)
        {
            notYet = false;
            GameObject.FindGameObjectWithTag("ObstacleDownSpawnPoints").GetComponent<EnemyController>().enemy.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            GameObject.FindGameObjectWithTag("ObstacleDownSpawnPoints").GetComponent<EnemyController>().enemy.transform.position = new Vector3(0, -9, 0);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Finishing this animation completes the tutorial's boss-defeat step.
        if(GameManager.instance.gameState == GameState.Tutorial && Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.BOSS_DEFEAT)
        {
            Singleton<TutorialManager>.instance.FinishStep();
        }
    }
}
