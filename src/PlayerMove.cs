/*
 * Controls the player character. In Play or Tutorial, outside transitions, SlidePanel turns a
 * horizontal finger drag into clamped movement kept on screen, with step animations while
 * grounded. Lifting the finger plays a header or kick animation, the hit wave, and a short pulse
 * that enables two colliders. In Victory or Over, a latch plays one end animation; a victory with
 * the boss dead runs the vortex sequence ending in a movie and the "HomePlay" scene. Static fields
 * are shared with other components, such as isGround written by GroundChecker and direction read
 * by ExpandColliders.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class PlayerMove : MonoBehaviour {

    GameManager gm;

	#region Vars

	/// <summary>
	/// Per-frame cap, in world units, on how far one drag step can move the player.
	/// </summary>
	const float limitSpeed = 0.5f; // prohibe la alta velocidad en la traslación del panel
	public float MovX, jumpForce;

    /// <summary>
    /// Static sign applied to drag; -1 mirrors the controls. ExpandColliders also multiplies by it.
    /// </summary>
    public static int direction = 1;
	Rigidbody2D rb2d;

	public Animator anim; // Animation for full body
    public Animator animBody; // Animation for only body
	/// <summary>
	/// Latch so the Victory or Over reaction starts once; it is cleared whenever Play or Tutorial
	/// input runs again.
	/// </summary>
	bool oneTimeOnly;
	int randomOverAnimation;
	public static bool playerTouchingFloor;
	public SpriteRenderer vortex;
    
    #region CONTRABOTAS
    float limitPlayerX;
    float nextPosition;
    public static float scaleScreenWorld = 1;

    public Transform hitter;
    public Collider2D bigCircle;
    public Collider2D smallCircle;
    bool isSendingCollider;

    public ParticleSystem hitWave;

    public static bool isGround;    

	void Awake()
	{
        // World x of the screen's right edge at depth 16. The right bound snaps the player to it,
        // and the left bound snaps to its negation.
        limitPlayerX = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, 0, 16)).x;
        gm = GameManager.Instance; 
	}
    #endregion
    #endregion

    #region new vars
    public static bool topHeightReached;
    /// <summary>
    /// On release, a set side flag plus any object tagged "ObstacleDown" chooses the kick animation
    /// for that side and clears the other side's flag.
    /// </summary>
    public static bool flagIsNearEnemyRight;
    public static bool flagIsNearEnemyLeft;
    Vector3 startPos;
    Vector3 postr;
    float distance;

    Vector3 startPosJ;
    Vector3 postrJ;
    float distanceJ;

    public int acomSpeed = 0;

    public Transform ballDirection;

    #endregion

	void Start () 
	{
		rb2d = GetComponent<Rigidbody2D> ();
		oneTimeOnly = false;
		randomOverAnimation = 0;

		playerTouchingFloor = false;
		topHeightReached = false;
	}
	
	void Update ()
	{
		if(gm.gameState == GameState.Play || gm.gameState == GameState.Tutorial){
            if(!Singleton<GamePlayBH>.instance.inTransition){
                // Clearing the latch here lets a later Victory or Over trigger its animation
                // again.
                if(oneTimeOnly){
                    oneTimeOnly = false;
                }

                SlidePanel();
            }
		}

		if(gm.gameState == GameState.Victory){
            stopSteps();
			if(!oneTimeOnly) {
				oneTimeOnly = true;
                // With the boss dead the full vortex coroutine runs, which itself calls doVictory;
                // otherwise only the victory animation plays.
                if(GamePlayBH.bossIsDead){
                    if(anim)
                    {
                        StartCoroutine(doVortex());
                    }				
                }else{
					if(anim)
					{
						doVictory();
					}
                }
			}
		}

		if(gm.gameState == GameState.Over){
            stopSteps();
			if(!oneTimeOnly) {
				oneTimeOnly = true;
				// Integer overload gives 0 to 9, so values 5 to 9 pick "defeated" and 0 to 4 pick
				// "defeated2", an even split.
				randomOverAnimation = Random.Range(0,10);
				if(randomOverAnimation >= 5){
					if(anim)
					{
                        AudioController.Play(Settings.listAudios[AUDIOS.DERROTA1]);
						anim.SetTrigger("defeated");
                        animBody.SetTrigger("defeated");
					}
				}
				else{
					if(anim)
					{
                        AudioController.Play(Settings.listAudios[AUDIOS.DERROTA2]);
						anim.SetTrigger("defeated2");
                        animBody.SetTrigger("defeated2");
					}
				}
			}
		}
	}

    /// <summary>
    /// Only animBody's bools are read, and both animators are cleared together, so the two are
    /// assumed to stay in step.
    /// </summary>
    void stopSteps(){
        if(animBody.GetBool("stepLeft") == true){ 
            anim.SetBool("stepLeft", false);
            animBody.SetBool("stepLeft", false);
        }
        if(animBody.GetBool("stepRight") == true){
            anim.SetBool("stepRight", false);        
            animBody.SetBool("stepRight", false);
        }
    }

    void SlidePanel()
	{
        // While time is slowed or paused, touches are ignored and the player does not move.
        if(Time.timeScale < 1) {return;}

		if(Input.touchCount > 0)
        {
			Touch toque = Input.GetTouch(0);
			switch (toque.phase)
            {
				case TouchPhase.Began: // cuando pasa prrrr en el touch screen
					// aqui el panel aun está inmovil
                    acomSpeed = 0;

					startPos = Camera.main.ScreenToWorldPoint(toque.position);
					startPos.z = transform.position.z;
                    
					break;
				case TouchPhase.Moved: // mueve el panel

                    // During the tutorial's PUNCH_HEADING step drag is ignored, so the player
                    // stays put but can still release to head.
                    if((gm.gameState == GameState.Tutorial && Singleton<TutorialManager>.instance.pasoTuto != TUTORIAL_STEP.PUNCH_HEADING) 
                       || gm.gameState == GameState.Play){

                        postr = Camera.main.ScreenToWorldPoint(toque.position);
                        distance = (postr.x - startPos.x);
                        startPos = postr;
                    }
					break;
				case TouchPhase.Ended: // levanta el dedo del touch screen
                    stopSteps();

                    // Releases during an active collider pulse do nothing, which limits how often
                    // headers and kicks can fire.
                    if(!isSendingCollider)
					{
						if(PlayerMove.flagIsNearEnemyLeft && GameObject.FindGameObjectWithTag ("ObstacleDown") != null)
						{
                            StartCoroutine(PlayOneShot("hitHead5"));
							PlayerMove.flagIsNearEnemyRight = false;
                            
						}else
                        if(PlayerMove.flagIsNearEnemyRight && GameObject.FindGameObjectWithTag ("ObstacleDown") != null)
						{
                            StartCoroutine(PlayOneShot("hitHead6"));
							PlayerMove.flagIsNearEnemyLeft = false;
                            
						} else
						{
                            doHitHead();
						}
			            hitWave.Play();
                        StartCoroutine(sendCollider());
					}
                        
					break;
				}
            } // if toch esta sobre el panel
        


        

		// ### MECÁNICA DE DESPLAZAMIENTO:
		if (distance > limitSpeed)
		{
			// A step of 0.8 is cut to 0.5; a step of -0.7 becomes -0.5 below.
			distance = limitSpeed;
		}

		if (distance < -limitSpeed)
		{
			distance = -limitSpeed;
		}

        // Direction is applied after clamping, so the cap holds in both mirrored and normal
        // control.
        distance *= direction;
        nextPosition = transform.position.x + (distance*scaleScreenWorld);
        // Bounds are tested in screen pixels: if the proposed x maps past Screen.width or below 0,
        // the player is snapped to the edge and the move is dropped.
        Vector3 limitapantalla = Camera.main.WorldToScreenPoint(new Vector3(nextPosition, transform.position.y, transform.position.z));
        if(limitapantalla.x > Screen.width){    // LIMITE DE LA DERECHA    
            transform.position = new Vector3(limitPlayerX,transform.position.y,transform.position.z);
            distance = 0;
            nextPosition = 0;
            stopSteps();
        }else{if(limitapantalla.x < 0){        // LIMITE DE LA IZQUIERDA
            transform.position = new Vector3(-limitPlayerX,transform.position.y,transform.position.z);
            distance = 0;
            nextPosition = 0;
            stopSteps();
        }else{                                          // END LIMIT IFs
            // Player Actualiza su posición
            transform.position = new Vector3(nextPosition, transform.position.y, transform.position.z);
            // While grounded, a positive step fires the "stepLeft" trigger and a negative step
            // fires "stepRight". A zero step clears both bools.
            if(isGround){
                if(distance > 0){
                    anim.SetTrigger("stepLeft");
                    animBody.SetTrigger("stepLeft");
                }
                if(distance < 0){
                    anim.SetTrigger("stepRight");
                    animBody.SetTrigger("stepRight");
                }
                if(distance == 0){
                    stopSteps();
                }
            }
        }}

		// Cleared each frame so movement happens only on frames with a Moved sample.
		distance = 0;

	} //Funcion del metodo de deslizamiento del panel

	int valueInput (float input)
	{
		// Dead zone: 0.05 maps to 0, 0.1 to 1, -0.1 to -1.
		float tol = 0.08f;
		
		if (input <= -tol)
		{
			return -1;
		}
		
		if (input >= tol)
		{
			return 1;
		}
		
		return 0; //cuando la base del joystick ya no este llendo hacía los lados, entonces el input funciona como 0
	}
	
	void OnCollisionEnter2D(Collision2D other)
	{
		// Touching any collider tagged "Killer" hands off to GameManager's LostLife state.
		if (other.collider.CompareTag ("Killer")){
			gm.SetGameState(GameState.LostLife);
		}
	}

    /// <summary>
    /// Waits 2 s, plays a victory animation and waits 2 s more. It then slides the player to x = 0
    /// with t growing 0.01 per frame; Lerp starts from the current position, so the approach speeds
    /// up. The slide ends when x reaches 0 or t hits 1. The body is made kinematic so physics stops
    /// moving it, and the "vortex" trigger fires. After 2.5 s the player rises to y = 5 while
    /// shrinking to zero scale, then the movie plays and "HomePlay" loads.
    /// </summary>
    IEnumerator doVortex(){
        yield return new WaitForSeconds(2);
        print("haceVictory5");
        doVictory();
        yield return new WaitForSeconds(2);
          float t=0; 
        Vector3 center = transform.position;
        center.x = 0;

        vortex.enabled = true;
        while(this.transform.position.x != 0){
            t+=0.01f;
            this.transform.position = Vector3.Lerp(this.transform.position, center, t);
            if(t >= 1){
                break;
            }
            yield return null;
        }

        GetComponent<Rigidbody2D>().isKinematic = true;
        anim.SetTrigger("vortex");
        animBody.SetTrigger("vortex");
        
        yield return new WaitForSeconds(2.5f);
        t = 0;
        center.y = 5;
        // Lerp never overshoots y = 5, so this loop ends through the t ≥ 1 break, where Lerp
        // (which clamps t) lands exactly on the target.
        while(this.transform.position.y <= center.y){
            t+=0.01f;
            this.transform.position = Vector3.Lerp(this.transform.position, center, t);
            this.transform.localScale = Vector3.Lerp(this.transform.localScale, Vector3.zero, t);
            if(t >= 1){
                break;
            }
            yield return null;
        }
        Handheld.PlayFullScreenMovie("Pantallacel7.mp4", Color.black , FullScreenMovieControlMode.Hidden);
        UnityEngine.SceneManagement.SceneManager.LoadScene("HomePlay");
    }

    /// <summary>
    /// Enables the small circle, then the big one a frame later, and keeps both on for roughly half
    /// a dozen frames plus 0.01 s. Both are then disabled, and isSendingCollider stays set another
    /// 0.1 s so a new release cannot start an overlapping pulse.
    /// </summary>
    IEnumerator sendCollider (){
		
        isSendingCollider = true;

        smallCircle.enabled = true;
        yield return null;
        bigCircle.enabled = true;

        float pos = 0;
        while(pos <= 2){
            yield return null;
            pos += 0.4f;
        }

        yield return new WaitForSeconds(0.01f);
        bigCircle.enabled = false;
        smallCircle.enabled = false;

        yield return new WaitForSeconds(0.1f);
        isSendingCollider = false;
	}

    void doHitHead(){
        // Integer overload gives 0 to 159, split into four equal 40-wide bands; exactly one fires,
        // e.g. 95 plays "hitHead3".
        int rand = Random.Range(0, 160);
        if(rand >= 0 && rand < 40){
            StartCoroutine(PlayOneShot("hitHead"));
        }
        if(rand >= 40 && rand < 80){
            StartCoroutine(PlayOneShot("hitHead2"));
        }   
        if(rand >= 80 && rand < 120){
            StartCoroutine(PlayOneShot("hitHead3"));
        }
        if(rand >= 120 && rand < 160){
            StartCoroutine(PlayOneShot("hitHead4"));
        }
    }

    public void doVictory(){
        // 0 to 89 in three 30-wide bands, each pairing a celebration sound with its trigger; e.g.
        // 45 plays CELEBJIM with "victory".
        int rand = Random.Range(0, 90);
        if(rand >= 0 && rand < 30){
            AudioController.Play(Settings.listAudios[AUDIOS.CELEBCRIS]);
            anim.SetTrigger("victoryCris");
            animBody.SetTrigger("victoryCris");
        }
        if(rand >= 30 && rand < 60){
            AudioController.Play(Settings.listAudios[AUDIOS.CELEBJIM]);
            anim.SetTrigger("victory");
            animBody.SetTrigger("victory");
        }   
        if(rand >= 60 && rand < 90){
            AudioController.Play(Settings.listAudios[AUDIOS.CELEBMARCE]);
            anim.SetTrigger("victory2");
            animBody.SetTrigger("victory2");
        }
    }

	/// <summary>
	/// Holds the named bool true on both animators for 0.2 s so the transition can fire, then
	/// resets it.
	/// </summary>
	public IEnumerator PlayOneShot(string paramName)        
    {
        anim.SetBool(paramName,true);
        animBody.SetBool(paramName,true);
        yield return new WaitForSeconds(0.2f);
        anim.SetBool(paramName, false);
        animBody.SetBool(paramName, false);
    }

    /// <summary>
    /// Same release logic as SlidePanel's Ended case, except both kick branches also play the
    /// PATADA sound.
    /// </summary>
    void testExpand (){
        stopSteps();

        if(!isSendingCollider)
		{
			if(PlayerMove.flagIsNearEnemyLeft && GameObject.FindGameObjectWithTag ("ObstacleDown") != null)
			{
                AudioController.Play(Settings.listAudios[AUDIOS.PATADA]);
                StartCoroutine(PlayOneShot("hitHead5"));
				PlayerMove.flagIsNearEnemyRight = false;
                
			}else
            if(PlayerMove.flagIsNearEnemyRight && GameObject.FindGameObjectWithTag ("ObstacleDown") != null)
			{
                AudioController.Play(Settings.listAudios[AUDIOS.PATADA]);
                StartCoroutine(PlayOneShot("hitHead6"));
				PlayerMove.flagIsNearEnemyLeft = false;
                
			} else
			{
                doHitHead();
			}
	        hitWave.Play();
            StartCoroutine(sendCollider());
		}

    }

}
