/*
 * Pushes a ball touching this wall each physics step, with an impulse of 0.5 times valueForce
 * along positive x.
 */
using UnityEngine;

public class WallScript : MonoBehaviour {

    Rigidbody2D rb;
    public int valueForce = 1;


    void OnCollisionStay2D(Collision2D col)
    {
        if (col.collider.tag == "Ball")
        {
            rb = col.gameObject.GetComponent<Rigidbody2D>();
            rb.AddForce(new Vector2((0.5f * valueForce), 0f), ForceMode2D.Impulse);
        }



    }
}
