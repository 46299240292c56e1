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
    void Start()
    {

        StartCoroutine(Destroy());
        // Saves the level's drag and gravity before overwriting them, so Destroy can put them
        // back.
        initialLinearDrag = GamePlayBH.instance.levelSettings.linearDragBall;
        initialGravity = GamePlayBH.instance.levelSettings.usrGravityScale;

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
        // Settings are restored first because the Rigidbody2D lines below read them back.
        GamePlayBH.instance.levelSettings.linearDragBall = initialLinearDrag;
        GamePlayBH.instance.levelSettings.usrGravityScale = initialGravity;

        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().drag = GamePlayBH.instance.levelSettings.linearDragBall;
        GamePlayBH.instance.ballGO.GetComponent<Rigidbody2D>().gravityScale = GamePlayBH.instance.levelSettings.usrGravityScale;
        Destroy(this.gameObject);
    }
}
