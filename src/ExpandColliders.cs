/*
 * A trigger collider on the player strikes the ball when the ball enters it during Play or
 * Tutorial. The ball's horizontal speed comes from either the contact offset or a swipe direction
 * chosen on finger release, whichever is larger. Its vertical speed is the level's head force. The
 * same hit adds score, plays sounds, places and plays a hit effect, and can finish a tutorial
 * step. A static cooldown flag, re-armed through Invoke after 0.1 s, allows one strike per window.
 * Update reads the first touch to set valX on release and keeps a per-frame drag delta.
 */
using UnityEngine;

public class ExpandColliders : MonoBehaviour {

    /// <summary>
    /// Static, so the cooldown is shared by every ExpandColliders instance: once one of them
    /// strikes the ball, all of them ignore it until CounterAvailable runs.
    /// </summary>
    static bool counterAvailable;
    /// <summary>
    /// Minimum horizontal gap between panel and ball, in world units, for a finger release to
    /// choose a full ±10 sideways shot.
    /// </summary>
    const float limit2slash = 0.7f;
    const float limit2speed = 0.5f; // prohibe la alta velocidad en la traslación del panel

    Vector3 startPos;
    Vector3 postr;
    float distance;

    #region CONTRABOTAS
    float limitPlayerX;
    float nextPosition;

    public Transform ballDirection;
    Vector3 v3sizeBall;
    #endregion

    GameManager gm;

    public GameObject goHitBounce;

    Transform transformHB;
    ParticleSystem psHB;
    const float valy = 15;
    const float axisX = 8;
    /// <summary>
    /// valyD is the vertical speed and valX the horizontal speed given to the ball. valX is not
    /// cleared after a strike, so it carries into the next contact until a new touch begins.
    /// </summary>
    float valyD, valX;

	void Awake()
	{
        gm = GameManager.Instance;
		limitPlayerX = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, 0, 0)).x;
	}
	void Start () 
	{
        counterAvailable = true;

        transformHB = goHitBounce.GetComponent<Transform>();
        psHB = goHitBounce.GetComponentInChildren<ParticleSystem>();
	}
    void Update()
    {
        // ### MOVIMIENTO DEL PANEL
        if (Input.touchCount > 0)
        {
            Touch toque = Input.GetTouch(0);
            switch (toque.phase)
            {
                // A new touch clears valX, so until the finger is released the contact offset
                // alone decides sideways speed.
                case TouchPhase.Began: // cuando pasa prrrr en el touch screen
                    // aqui el panel aun está inmovil
                    valX = 0;
                    startPos = Camera.main.ScreenToWorldPoint(toque.position);
                    startPos.z = transform.position.z;
                    break;

                case TouchPhase.Moved: // mueve el panel
                    postr = Camera.main.ScreenToWorldPoint(toque.position);
                    // startPos is moved to the current point each Moved event, so distance is the
                    // step since the previous sample, not since the touch began.
                    distance = (postr.x - startPos.x);
                    startPos = postr;
                    break;

                case TouchPhase.Ended: // levanta el dedo del touch screen
                    // Positive d means the ball is left of the panel. With the panel at 1.0 and
                    // the ball at 0.2, d = 0.8 > 0.7 and valX becomes -10. Gaps within ±0.7 leave
                    // valX unchanged.
                    float d =  transform.position.x - ballDirection.position.x;
                    if(d > limit2slash)
                    {
                        valX = -10;
                    }
                    if(d < -limit2slash)
                    {
                        valX = 10;
                    }
                    break;
            }
        } // if toch esta sobre el panel

        // ### MECÁNICA DE DESPLAZAMIENTO:
        if (distance > limit2speed)
        {
            // Clamps the frame's drag step to ±0.5; a step of 0.8 becomes 0.5.
            distance = limit2speed;
        }
        if (distance < -limit2speed)
        {
            distance = -limit2speed;
        }

        // Reset to zero after use, so a frame with no Moved event contributes no drag.
        nextPosition = (transform.position.x + distance*1.5f)*PlayerMove.direction;

        distance = 0;

        

    } // fin update

    

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ball")
        {
            if(gm.gameState == GameState.Play || gm.gameState == GameState.Tutorial){
                if(counterAvailable){
                    counterAvailable = false;
                    // Re-arms the shared cooldown 0.1 s later by method name.
                    Invoke("CounterAvailable",0.1f);

                    // Signed horizontal offset of the ball from this collider; positive when the
                    // ball is to the right. Against a release value of ±10, only offsets beyond
                    // 1.25 units (1.25 × 8 = 10) replace it.
                    float widthBall = other.transform.position.x - transform.position.x;
                    // The scaled contact offset only replaces valX when it is larger than the
                    // current value; 0.5 units off-centre gives 0.5*8 = 4.
                    if(Mathf.Abs(widthBall * axisX) > Mathf.Abs(valX)) {
                        valX = widthBall;
                        valX = valX* axisX;
                    }
                    if(name == "core"){
                        AudioController.Play(Settings.listAudios[AUDIOS.CABECEOPERSONAJEBALON]);
                        // Adding the force to itself gives the "core" collider double the vertical
                        // speed of other colliders, and it scores 2 instead of 1.
                        valyD = Singleton<GamePlayBH>.instance.levelSettings.ballHeadForce + Singleton<GamePlayBH>.instance.levelSettings.ballHeadForce;
                        Score.currentScore += 2;
                        Singleton<TutorialManager>.instance.checkHard = true;
                        Singleton<GamePlayBH>.instance.isHardShot = true;
                    }else{
                        AudioController.Play(Settings.listAudios[AUDIOS.CABECEOBALONPERSONAJE]);
                        valyD = Singleton<GamePlayBH>.instance.levelSettings.ballHeadForce;
                        Score.currentScore++;
                        Singleton<TutorialManager>.instance.checkWeak = true;
                        Singleton<GamePlayBH>.instance.isHardShot = false;
                    }
                    AudioController.Play(Settings.listAudios[AUDIOS.BALON]);
                    // Velocity is replaced outright, so the ball's incoming motion has no effect
                    // on the outgoing shot.
                    other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(valX, valyD);

                    // Moves the hit effect to the ball's x and y while keeping the effect's own z.
                    transformHB.position = new Vector3(other.transform.position.x, other.transform.position.y, transformHB.position.z);
                    psHB.Play();

                    if(gm.gameState == GameState.Tutorial){
                        // The step finishes after both a hard and a weak header in PUNCH_HEADING,
                        // on a score of 1 to 3 in FIGHT_BOSS, or once the score exceeds 5 in
                        // BOSS_DEFEAT.
                        if((Singleton<TutorialManager>.instance.checkHard && Singleton<TutorialManager>.instance.checkWeak && Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.PUNCH_HEADING) || 
                           (Score.currentScore > 0 && Score.currentScore <= 3 && Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.FIGHT_BOSS) ||
                           (Score.currentScore > 5 && Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.BOSS_DEFEAT))
                        {
                            Singleton<TutorialManager>.instance.FinishStep();
                        }
                    }
                }
            }
        }

        // Checked outside the ball, state and cooldown tests, so an object named "smashItem" is
        // smashed on any entry.
        if(other.name == "smashItem"){
            other.gameObject.GetComponent<TriggerPlant>().doSmash();
        }
        
    }

    void CounterAvailable(){
        counterAvailable = true;
    }
}
