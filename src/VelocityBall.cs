using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VelocityBall : MonoBehaviour, IItem
{
    public int timeLife;
    public GameObject time;
    public float linearDrag;
    public float gravity;

    private float initialLinearDrag;
    private float initialGravity;
    private static VelocityBall active;
    void Start()
    {

        StartCoroutine(Destroy());
        // Saves the level's drag and gravity before overwriting them, so Destroy can put them
        // back; an item taken while another is active keeps that one's saved values instead.
        initialLinearDrag = active != null ? active.initialLinearDrag : GamePlayBH.instance.levelSettings.linearDragBall;
        initialGravity = active != null ? active.initialGravity : GamePlayBH.instance.levelSettings.usrGravityScale;
        active = this;

        GamePlayBH.instance.levelSettings.linearDragBall = linearDrag;
        GamePlayBH.instance.levelSettings.usrGravityScale = gravity;

        // Copies the new settings onto the ball's Rigidbody2D so the change applies right away.
        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag = GamePlayBH.instance.levelSettings.linearDragBall;
        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale = GamePlayBH.instance.levelSettings.usrGravityScale;

        iTween.ValueTo(time, iTween.Hash("from", 1.0f, "to", 0.0f, "time", timeLife, "easetype", "linear", "onupdate", "SetNewValue"));
    }

    public void GetObjects()
    {
    }

    public void DoAction()
    {
    }


    public IEnumerator Destroy()
    {
        yield return new WaitForSeconds(timeLife);
        // Only the last item taken restores the settings. They are restored first because the
        // Rigidbody2D lines below read them back.
        if (active == this)
        {
            GamePlayBH.instance.levelSettings.linearDragBall = initialLinearDrag;
            GamePlayBH.instance.levelSettings.usrGravityScale = initialGravity;

            GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag = GamePlayBH.instance.levelSettings.linearDragBall;
            GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale = GamePlayBH.instance.levelSettings.usrGravityScale;
        }
        Destroy(this.gameObject);
    }
}
