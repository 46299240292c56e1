/*
 * Shows an arrow sprite that tracks the ball horizontally while the ball is above a fixed height.
 * Each frame during Play or Tutorial, it enables the renderer when the ball's y exceeds 10 and
 * flips the sprite vertically while the ball moves upward. It also copies only the ball's x into
 * its own position, keeping its own y and z. In any other game state the renderer is switched off.
 * The ball's Transform and Rigidbody2D are cached in Start from the ballGO set in the editor.
 */
using UnityEngine;

public class ArrowFollow:MonoBehaviour {

    //load in editor
    public GameObject ballGO;

    //others
    SpriteRenderer spriteRenderer;
    public Rigidbody2D ballRb;
    public Transform ballTransform;
    float yBallValue;

    //singleton
    GameManager gm;

    void Awake()
    {
        gm = GameManager.Instance;
    }
    void Start()
    {
        //get posiiton y of screen up
        yBallValue = Camera.main.ScreenToWorldPoint(new Vector3(0,Screen.height,0)).y;
        spriteRenderer = GetComponent<SpriteRenderer>();
        ballTransform = ballGO.GetComponent<Transform>();
        ballRb = ballGO.GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Any state other than Play or Tutorial hides the arrow, so it disappears during pauses,
        // lost lives and menus.
        if ( (gm.gameState != GameState.Play && gm.gameState != GameState.Tutorial) )
        {
            if (spriteRenderer.enabled)
            {
                spriteRenderer.enabled = false;
            }
        }
        else
        {
            if (ballGO != null)
            {
                if (ballTransform.position.y > 10.0f)
                {
                    if (!spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = true;
                    }
                }
                else
                {
                    if (spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = false;
                    }
                }

                if (ballRb.velocity.y > 0.0f)
                {
                    if (!spriteRenderer.flipY)
                    {
                        spriteRenderer.flipY = true;
                    }
                }
                else
                {
                    if (spriteRenderer.flipY)
                    {
                        spriteRenderer.flipY = false;
                    }
                }

                transform.position = new Vector3(ballTransform.position.x, transform.position.y, transform.position.z);

            }
        }
    }
}
