/*
 * Handles a countdown animation state. Entering plays the counter sound. Leaving resumes time and
 * shows the tutorial or play canvases, and it sends "go" to an ObstacleDown enemy. On the first
 * pass outside infinite mode and the tutorial background, it also sets the ball's gravity.
 */
using UnityEngine;

public class counterHerlper : StateMachineBehaviour {
    private GameManager gm;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The GameManager is cached on first entry, and OnStateExit depends on that entry having
        // run.
        if (gm==null)
        {
            gm = GameManager.Instance;
        }        
        AudioController.Play(Settings.listAudios[AUDIOS.CONTADOR]);        
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        if (gm.gameState==GameState.Play)
        {
            Time.timeScale = 1;
        }

        if(gm.gameState == GameState.Tutorial)
        {
            Time.timeScale = 1;
            Singleton<GamePlayBH>.instance.cvTutorial.SetActive(true);
            // StartPaso runs only while the tutorial step is still 0, so replaying the countdown
            // mid-tutorial does not restart a step.
            if(Singleton<TutorialManager>.instance.pasoTuto == 0)
            {
                Singleton<TutorialManager>.instance.StartPaso();
            }
        }

        if (GameObject.FindGameObjectWithTag("ObstacleDown"))
                GameObject.FindGameObjectWithTag("ObstacleDown").GetComponent<EnemyBH>().myAnimator.SetTrigger("go");

        Singleton<GamePlayBH>.instance.cvPlay.SetActive(true);
        if(!Singleton<GamePlayBH>.instance.firstTimeChallengeBall && !gm.isInfinite && Singleton<GamePlayBH>.instance.fondo.material.mainTexture.name != "Tutorial")
        {
            Singleton<GamePlayBH>.instance.firstTimeChallengeBall = true;
            // The chained assignment stores 2 in levelSettings.usrGravityScale and applies it to
            // the ball; firstTimeChallengeBall keeps this to once.
            Singleton<GamePlayBH>.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale = Singleton<GamePlayBH>.instance.levelSettings.usrGravityScale = 2f;
        }        
    }
}
