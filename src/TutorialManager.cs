/*
 * Runs an in-game tutorial as a chain of numbered steps held in pasoTuto. StartPaso shows the
 * step's item and text and starts a looping fade animation, and some steps also set up the ball,
 * coins and timers in GamePlayBH. FinishStep hides the current step, moves to the next one and
 * starts it. Step 3 advances on its own after a timer, and step 5 ends in victory. TerminarTodo
 * hides everything and resets the state, and SaltaTutorial uses it to skip straight to victory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// indicators, tutoItems and tutoTexts are all indexed by pasoTuto, so each array needs an
    /// entry for every step that uses it.
    /// </summary>
    public GameObject[] indicators;
    [SerializeField]
    public GameObject[] tutoItems;
    [SerializeField]
    public GameObject[] tutoTexts;
    [SerializeField]
    public GameObject fondoTexto;
    /// <summary>
    /// -1 means no tutorial is running. Step 5 is also read by AjusteaPuesta.GoToChallenge, which
    /// then sets up the tutorial challenge bet.
    /// </summary>
    public int pasoTuto = -1;
    public bool coinsAvailable = false;
    public bool checkWeak = false;
    public bool checkHard = false;

    public void StartPaso()
    {
        // Any value outside 0 to 5 matches no case, so nothing starts.
        switch (pasoTuto)
        {
            case 0:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation0();
                coinsAvailable = true;
                StartCoroutine(GamePlayBH.instance.CorreMonedas(4));
                break;
            case 1:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation1();
                coinsAvailable = true;
                break;
            case 2:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation2();
                // Step 2 puts the player at a fixed spot and shows the ball, locking only its
                // horizontal motion so it can move just vertically.
                GamePlayBH.instance.playerGO.transform.position = new Vector3(0, -6.29f, -1);
                GamePlayBH.instance.ballGO.SetActive(true);
                GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionX;
                break;
            case 3:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation2();
                // Hides the ball after 1 s. FinishStep then moves on to step 4 after 6 s with no
                // player input.
                StartCoroutine(TurnOffBall());
                Invoke("FinishStep", 6f);
                break;
            case 4:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation2();
                break;
            case 5:
                tutoItems[pasoTuto].SetActive(true);
                tutoTexts[pasoTuto].SetActive(true);
                fondoTexto.SetActive(true);
                Animation2();
                // Step 5 releases the ball with low drag and gravity. UpdateGravity starts raising
                // the difficulty at 15 s, and victory is forced at 30 s.
                GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag = 0.5f;
                GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale = 0.5f;
                GamePlayBH.instance.ballGO.SetActive(true);
                GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                coinsAvailable = true;
                StartCoroutine(GamePlayBH.instance.CorreMonedas(7));
                Invoke("GoToVictory", 30f);
                Invoke("UpdateGravity", 15f);
                break;
        }
    }

    /// <summary>
    /// pasoTuto must already point at a valid step, because all three arrays are indexed with it
    /// before it is incremented.
    /// </summary>
    public void FinishStep()
    {
        // Stops the fade tweens on this object so their oncomplete callback does not restart the
        // looping animation after the step changes.
        if(iTween.tweens.Count > 0)
        {
            iTween.Stop(this.gameObject);
        }
        indicators[pasoTuto].SetActive(false);
        tutoItems[pasoTuto].SetActive(false);
        tutoTexts[pasoTuto].SetActive(false);
        fondoTexto.SetActive(false);
        pasoTuto += 1;
        StartPaso();
    }

    public void TerminarTodo()
    {
        if (iTween.tweens.Count > 0)
        {
            iTween.Stop(this.gameObject);
        }
        indicators[pasoTuto].SetActive(false);
        tutoItems[pasoTuto].SetActive(false);
        tutoTexts[pasoTuto].SetActive(false);
        fondoTexto.SetActive(false);
        coinsAvailable = false;
        // Resets the static coin value to 0 along with the tutorial state. SaltaTutorial then sets
        // it back to 1.
        GamePlayBH.coinValue = 0;
        pasoTuto = -1;
    }

    public void SaltaTutorial()
    {
        TerminarTodo();
        // Step 5 is set after the reset so later code that checks for it, such as
        // AjusteaPuesta.GoToChallenge, treats the tutorial as finished at its last step. Pending
        // timers are cancelled so none of them fires after the skip.
        pasoTuto = 5;
        GamePlayBH.coinValue = 1;
        CancelInvoke("FinishStep");
        CancelInvoke("GoToVictory");
        CancelInvoke("UpdateGravity");
        GoToVictory();
    }

    /// <summary>
    /// Timeline of one loop: the text, its background and the indicator fade in over 0.5 to 1.5 s.
    /// Meanwhile the indicator rises from y -1300 to -800, then slides to x -400 from 1.5 to 2.5 s.
    /// Everything fades out from 2 to 3 s, and the last fade calls Animation0 again. The loop
    /// repeats until FinishStep or TerminarTodo stops it.
    /// </summary>
    void Animation0()
    {
        indicators[pasoTuto].transform.localPosition = new Vector3(0, -1300, 0);
        indicators[pasoTuto].SetActive(true);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlpha"));
        iTween.MoveTo(indicators[pasoTuto], iTween.Hash("y", -800, "islocal", true, "time", 1, "easetype", "linear"));
        iTween.MoveTo(indicators[pasoTuto], iTween.Hash("x", -400, "islocal", true, "time", 1, "delay", 1.5f, "easetype", "linear"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlpha"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaText", "oncomplete", "Animation0"));
    }

    /// <summary>
    /// Same loop as Animation0, except the indicator slides to x 400 instead of -400.
    /// </summary>
    void Animation1()
    {
        indicators[pasoTuto].transform.localPosition = new Vector3(0, -1300, 0);
        indicators[pasoTuto].SetActive(true);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlpha"));
        iTween.MoveTo(indicators[pasoTuto], iTween.Hash("y", -800, "islocal", true, "time", 1, "easetype", "linear"));
        iTween.MoveTo(indicators[pasoTuto], iTween.Hash("x", 400, "islocal", true, "time", 1, "delay", 1.5f, "easetype", "linear"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlpha"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaText", "oncomplete", "Animation1"));
    }

    /// <summary>
    /// Fades only the text and its background, with no indicator, looping through its own
    /// oncomplete.
    /// </summary>
    void Animation2()
    {
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "delay", 0.5f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaBGText"));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "delay", 2f, "easetype", "linear", "onupdate", "SetAlphaText", "oncomplete", "Animation2"));
    }

    /// <summary>
    /// Color is a struct, so the code copies it, changes the alpha and assigns it back. Setting .a
    /// directly on the property would not change the Image. This method reads pasoTuto each time it
    /// runs, so it always affects the current step's indicator.
    /// </summary>
    void SetAlpha(float newAlpha)
    {
        Color myColor = indicators[pasoTuto].GetComponent<Image>().color;
        myColor.a = newAlpha;
        indicators[pasoTuto].GetComponent<Image>().color = myColor;
    }

    void SetAlphaBGText(float newAlpha)
    {
        Color myColor = fondoTexto.GetComponent<Image>().color;
        myColor.a = newAlpha;
        fondoTexto.GetComponent<Image>().color = myColor;
    }

    void SetAlphaText(float newAlpha)
    {
        Color myColor = tutoTexts[pasoTuto].GetComponent<Text>().color;
        myColor.a = newAlpha;
        tutoTexts[pasoTuto].GetComponent<Text>().color = myColor;
    }

    void UpdateGravity()
    {
        // Each call lowers drag by 0.1 and raises gravityScale by 0.1, then schedules itself again
        // 10 s later while drag stays above 0.2. From step 5's 0.5 drag, the first two calls give
        // 0.4 and 0.3.
        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag -= 0.1f;
        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale += 0.1f;
        if (GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag > 0.2f)
        {
            Invoke("UpdateGravity", 10f);
        }
    }

    void GoToVictory()
    {
        GameManager.instance.SetGameState(GameState.Victory);
    }

    IEnumerator TurnOffBall()
    {
        // The 1 s wait keeps the ball visible briefly at the start of step 3 before it is hidden.
        yield return new WaitForSeconds(1f);
        GamePlayBH.instance.ballGO.SetActive(false);
    }
}
