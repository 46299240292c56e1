/*
 * Fades a sprite in and later out. Once startEmp is set along with a startTime, alpha follows
 * SmoothStep over 2 s. At full opacity, Destruye is scheduled after the level's durationDirty; it
 * restarts the clock and sets stopEmp, which starts a 5 s fade-out while the sprite drifts
 * downward.
 */
using UnityEngine;

public class Empanhar : MonoBehaviour {

    public bool startEmp;
    public bool stopEmp;
    public float startTime;
    private Color c;

    void Start()
    {
        c = gameObject.GetComponent<SpriteRenderer>().color;
    }

	void Update () {
        if (startEmp)
        {
            // Dividing by 2 maps elapsed seconds onto 0–1, so one second in gives t = 0.5 and an
            // alpha of 0.5.
            var t = (Time.time - startTime) / 2;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(c.r,c.g,c.b,Mathf.SmoothStep(0,1,t));
            if(gameObject.GetComponent<SpriteRenderer>().color.a >= 1)
            {
                startEmp = false;
                Invoke("Destruye", GamePlayBH.instance.levelSettings.durationDirty);
            }
        }

        if (stopEmp)
        {
            var tR = (Time.time - startTime) / 5;
            gameObject.GetComponent<SpriteRenderer>().color = new Color(c.r, c.g, c.b, Mathf.SmoothStep(1, 0, tR));
            gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, new Vector3(gameObject.transform.position.x, gameObject.transform.position.y - 0.04f, gameObject.transform.position.z), tR);
            if (gameObject.GetComponent<SpriteRenderer>().color.a <= 0)
            {
                Destroy(this);
            }
        }
    }

    void Destruye()
    {
        startTime = Time.time;
        stopEmp = true;
    }
}
