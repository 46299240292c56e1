/*
 * Runs one gameplay scene of a ball-and-player game in three modes: scripted levels, the tutorial
 * (a level whose background texture is named "Tutorial"), and an endless infinite mode. Awake
 * subscribes handler to the GameManager state event, and each state (Start, Tutorial, Play, Pause,
 * LostLife, Over, Victory) swaps canvases, resets ball and player, and starts coroutines. Levels
 * are built from the ScreenManager's ScenarioACargar XML element; infinite mode hard-codes its
 * starting tuning and moves between worlds through a vortex transition, while UpdateSettings and
 * UpdateEnemies keep rescheduling themselves. Static flags such as bossIntro, bossIsDead and
 * animBossFinish, plus the static coinValue, are the channel to other scripts. Every match ends in
 * finishGame, which fills the end screen for tutorial, challenge or infinite play, saves the coins
 * and freezes time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Facebook.Unity;
using UnityEngine.Advertisements;

/// <summary>
/// Holds a large amount of state shared by the state handler, coroutines and Invoke callbacks, so
/// most methods assume that Awake (ball, settings, subscription) and Start (playerTransform,
/// psTrail, counterAnimator) have already run.
/// </summary>
public class GamePlayBH : Singleton<GamePlayBH>
{
    #region propeties
    /// <summary>
    /// Once set outside a level in infinite mode, Update raises Victory on every Play or Tutorial
    /// frame; the terminado guard keeps that to one finish, and initVariables clears the flag.
    /// </summary>
    public static bool bossIsDead;
    /// <summary>
    /// Consumed by Update only while BossController.bossSet is false; Update then sets bossSet
    /// itself, so the request is handled once per boss.
    /// </summary>
    public static bool bossReadyToAppear;
    /// <summary>
    /// Polled every frame by waitIntro; waitIntro clears it again so the next intro has to be
    /// signalled anew.
    /// </summary>
    public static bool bossIntro;
    /// <summary>
    /// When true and no intro has been signalled, the Start state waits for the intro instead of
    /// starting play, and UpdateEnemies spawns neither coins nor enemies.
    /// </summary>
    public static bool bossToInstantiate;
    /// <summary>
    /// Update turns this into a Start state request and then clears it, which is how a boss level
    /// reaches Start when bossEnabled is set.
    /// </summary>
    public static bool animBossFinish;
    [System.NonSerialized]
    public GameObject currentPUD;
    /// <summary>
    /// Infinite-mode worlds; nWorldInfinito indexes into this list for the background, ball,
    /// enemies and scenery.
    /// </summary>
    public List<Mundos> mundos;
    /// <summary>
    /// Matched by nombre against the scenario's Fondo attribute in Awake.
    /// </summary>
    public List<Fondos> fondos;
    /// <summary>
    /// Matched by nombre against each Objeto element's Nombre attribute; matching entries are
    /// instantiated in Awake.
    /// </summary>
    public List<Objetos> objetos;
    /// <summary>
    /// Mutated in place: Awake writes mode defaults, UpdateSettings ramps values over time, and the
    /// ball and player read them back; OnDestroy drops the reference.
    /// </summary>
    public GameSettings.Level levelSettings;
    /// <summary>
    /// Both walls bound the x range in which InstantiateCoinV2 places coins.
    /// </summary>
    public Transform leftWall;
    public Transform rightWall;
    /// <summary>
    /// The coin is cloned for each spawn, and its own position, captured in initVariables, supplies
    /// the y and z of every spawned coin.
    /// </summary>
    public GameObject coin;
    public GameObject playerGO;
    public GameObject ballGO;
    public GameObject ItemBH;
    public GameObject counterStartGameGO;
    public GameObject cvPlay;
    public GameObject cvOver;
    public GameObject cvWinner;
    public GameObject cvApuesta;
    public GameObject cvTutorial;
    public GameObject cvLoggeate;
    public GameObject coinParticles;
    public GameObject garbageParticles;
    public GameObject[] coinsIcon;
    public int multiplicadorCoins;
    /// <summary>
    /// Raised by one for each infinite world built, up to 28.
    /// </summary>
    public int multiplicadorCoinsInfinite = 0;
    /// <summary>
    /// Reset to 0 for each infinite world; FixedUpdate ends tutorial step 0 when it reads 1 and
    /// step 1 when it reads 2.
    /// </summary>
    public int coinNumberIcon;
    public PhysicsMaterial2D bounceBall;
    /// <summary>
    /// True while the vortex plays and during finishGame's wait before the end screen.
    /// </summary>
    public bool inTransition;
    public TextMeshProUGUI temporizador;
    public TextMeshProUGUI temporizadorFinal;
    public TextMeshProUGUI txtCoinWin;
    public TextMeshProUGUI txtCoinLose;
    public TextMeshProUGUI txtMainButtonText;
    public TextMeshProUGUI txtYouGainText;
    public TextMeshProUGUI txtYouLoseText;
    public GameObject btnsWintutoChall;
    public GameObject btnsWinTutoArcad;
    public GameObject objCompletedText;
    public GameObject objVersus;
    public GameObject objCoinTuto;
    public GameObject containerOnline;
    public GameObject containerTuto;
    /// <summary>
    /// Toggled by ShareFaceBook and preset true on a won challenge; clickContinueLevel shares the
    /// victory link only while it is true.
    /// </summary>
    bool shareFacebook;
    public GameObject textGameOver;
    public GameObject coinsCatched;
    public GameObject buttonsArcade;
    public GameObject buttonsRematch;
    public GameObject buttonContinue;
    public GameObject checkShareFB;
    public GameObject winChallenge;
    public GameObject waitChallenge;
    public GameObject loseChallenge;
    public Image myProfile;
    public Image myAvatar;
    public Image rivalProfile;
    public Image rivalAvatar;
    public Image myProfileLose;
    public Image myAvatarLose;
    public Image rivalProfileLose;
    public Image rivalAvatarLose;
    public TextMeshProUGUI rivalName;
    public TextMeshProUGUI myName;
    public TextMeshProUGUI rivalNameLose;
    public TextMeshProUGUI myNameLose;
    public TextMeshProUGUI txtWinChallenge;
    public TextMeshProUGUI txtCoinsGained;
    public TextMeshProUGUI txtCoinsBet;
    public TextMeshProUGUI txtTimeScore;
    public TextMeshProUGUI txtTimeScoreWaiting;
    /// <summary>
    /// Reset from globalLives by initVariables, lowered in LostLife and raised by two after a
    /// watched ad.
    /// </summary>
    public int lives;
    /// <summary>
    /// setLives addresses indices 0 to 3, so four icons are needed: one per count from 3 down to 0.
    /// </summary>
    public Image[] iconLives;
    bool isCoinActive;
    /// <summary>
    /// Read from the scenario; when true, Start does not schedule GoToStartState and the Start
    /// state has to be reached another way, for instance through animBossFinish in Update.
    /// </summary>
    bool bossEnabled;
    /// <summary>
    /// Set by the first Over or Victory so that repeated requests for either are ignored; cleared
    /// on Start and after a rewarded ad.
    /// </summary>
    bool terminado;
    public bool isHardShot;
    public Button m_Button;
    public ViewChallengeResult viewChallengeResult;
    /// <summary>
    /// Latch so that each challenge coin mark spawns one coin; ActiveCoinChallenge clears it two
    /// seconds later.
    /// </summary>
    bool challengeCoinInstance;

    public bool firstTimeChallengeBall;
    #endregion

    #region Private

    private GameManager gm;
    /// <summary>
    /// Unity Ads placement passed to Advertisement.Show by ShowAd.
    /// </summary>
    public string placementId = "rewardedVideo";

    /// <summary>
    /// These three are parsed as short from the scenario element in Awake.
    /// </summary>
    int nLevel;
    int nWorld;
    int nWorldLevels;
    /// <summary>
    /// Seconds played, counted in FixedUpdate during Play and Tutorial; it is the challenge score
    /// and the infinite-mode time record.
    /// </summary>
    float timerSec = 0;

    /// <summary>
    /// Keeps the coin template's y and z; InstantiateCoinV2 rewrites only x before each spawn.
    /// </summary>
    Vector3 coinPosition;
    /// <summary>
    /// Set in initVariables and reused by RegresaValores after each lost life or vortex.
    /// </summary>
    Vector3 ballStartPosition;
    Vector3 playerStartPosition;
    Transform playerTransform;

    Animator counterAnimator;

    ParticleSystem psTrail;

    GameObject garbagePaticlesObject;

    /// <summary>
    /// Starting lives applied by every initVariables call.
    /// </summary>
    int globalLives = 3;
    #endregion

    /// <summary>
    /// Spawns a coin every frecuencia seconds while the tutorial allows coins. The check comes
    /// after the wait, so a step change or coinsAvailable turning false during the wait stops the
    /// loop before one more coin appears.
    /// </summary>
    public IEnumerator CorreMonedas(int frecuencia)
    {
        while (Singleton<TutorialManager>.instance.coinsAvailable)
        {
            yield return new WaitForSeconds(frecuencia);
            // The punch, boss fight and boss defeat steps end the coin stream for good, because
            // yield break leaves the coroutine.
            if (Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.PUNCH_HEADING || Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.FIGHT_BOSS ||
                Singleton<TutorialManager>.instance.pasoTuto == TUTORIAL_STEP.BOSS_DEFEAT || !Singleton<TutorialManager>.instance.coinsAvailable)
            {
                yield break;
            }
            InstantiateCoinV2();
        }

    }

    /// <summary>
    /// Shows exactly one icon, one per life count: 3 lights index 0, 2 lights index 1, 1 lights
    /// index 2 and 0 lights index 3. Counts outside 0 to 3, such as 4 after a rewarded ad, match no
    /// case and leave the icons as they were.
    /// </summary>
    public void setLives(int numberLives)
    {
        switch (numberLives)
        {
            case 3:
                iconLives[0].enabled = true;
                iconLives[1].enabled = false;
                iconLives[2].enabled = false;
                iconLives[3].enabled = false;
                break;
            case 2:
                iconLives[1].enabled = true;
                iconLives[2].enabled = false;
                iconLives[3].enabled = false;
                iconLives[0].enabled = false;
                break;
            case 1:
                iconLives[2].enabled = true;
                iconLives[3].enabled = false;
                iconLives[0].enabled = false;
                iconLives[1].enabled = false;
                break;
            case 0:
                iconLives[3].enabled = true;
                iconLives[0].enabled = false;
                iconLives[1].enabled = false;
                iconLives[2].enabled = false;
                break;

        }
    }

    #region initVariable
    /// <summary>
    /// Resets a round: the timer, the ball physics from levelSettings, lives, coins, player
    /// position and score. It reads playerTransform, so it works only once Start has run.
    /// </summary>
    public void initVariables()
    {
        timerSec = 0;

        // Without settings or a ball, the physics reset is skipped, but lives, coins and position
        // are still reset below.
        if (levelSettings != null)
        {
            if (ballGO)
            {
                // Turns physics back on for both bodies and clears their velocity, so the round
                // starts from rest.
                ballGO.GetComponent<Rigidbody2D>().isKinematic = false;
                ballGO.GetComponent<Rigidbody2D>().gravityScale = levelSettings.usrGravityScale;
                ballGO.GetComponent<Rigidbody2D>().drag = levelSettings.linearDragBall;
                ballGO.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                playerGO.GetComponent<Rigidbody2D>().isKinematic = false;
                playerGO.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                ballStartPosition = new Vector3(0, 0f, -1.4f);
                ballGO.transform.position = ballStartPosition; 
                // Player speed follows the current usrSpeed, which the infinite ramp may also have
                // rewritten.
                PlayerMove.scaleScreenWorld = levelSettings.usrSpeed;
            }
        }
        
        lives = globalLives;
        // The static coin counter starts each round at zero; finishGame banks it and zeroes it
        // again.
        coinValue = 0;
        setLives(lives);

        // The player keeps its z. If the start y of -6.29 is above the current y, only x is reset:
        // a player at y -7 moves to x 0 and stays at -7. A player at y 0 is moved to (0, -6.29).
        playerStartPosition = new Vector3(0, -6.29f, playerTransform.position.z);
        if (playerStartPosition.y > playerTransform.position.y)
        {
            playerTransform.position = new Vector3(playerStartPosition.x, playerTransform.position.y, playerTransform.position.z);
        }
        else
        {
            playerTransform.position = playerStartPosition;
        }

        // Captured here, so coins use the coin template's position as it stands at round start.
        coinPosition = coin.transform.position;

        bossIsDead = false;
        Score.currentScore = 0;
    }

    #endregion

    #region initButtons
    /// <summary>
    /// Challenges cannot be restarted. A level restarts in place, once the end-screen pose from
    /// finishGame is undone as the rewarded continue does. Infinite mode reloads its scene so
    /// worlds and enemies start over.
    /// </summary>
    public void clickRestart()
    {
        // Challenge results are final, so restart does nothing in a challenge.
        if (gm.isChallenge)
        {
            return;
        }
        if (!gm.isInfinite)
        {
            Rigidbody2D rb = playerGO.GetComponent<Rigidbody2D>();
            playerGO.GetComponent<PlayerMove>().anim.Rebind();
            playerGO.GetComponent<PlayerMove>().animBody.Rebind();
            rb.gravityScale = 2;
            rb.constraints = RigidbodyConstraints2D.None;
            rb.freezeRotation = true;
            playerGO.transform.Find("shadow").gameObject.SetActive(true);
            finalCamera.gameObject.SetActive(false);
            playerGO.transform.localScale = new Vector3(2f, 2f, 2f);
            // playerStartPosition is the one captured at the last initVariables; the Start state
            // that follows runs initVariables again and resets lives, timer and coins.
            playerTransform.position = playerStartPosition;
            gm.SetGameState(GameState.Start);
        }
        else
        {
            // The canvases are hidden and time is set back to normal, because finishGame left
            // timeScale at 0 with an end canvas shown.
            hideCanvas();
            bossToInstantiate = false;
            Time.timeScale = 1f;
            // The scene is named first, and then chargeLoading is raised for ScreenManager to
            // carry out the load.
            Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO];
            Singleton<ScreenManager>.instance.chargeLoading = true;
        }
    }

    /// <summary>
    /// Loads the login scene directly with SceneManager instead of through ScreenManager's loading
    /// flag; timeScale is restored because end screens leave it at 0.
    /// </summary>
    public void clickConnect()
    {
        bossToInstantiate = false;
        Time.timeScale = 1f;
        SceneManager.LoadScene(Settings.listLevels[SCENES.LOGIN]);
    }

    /// <summary>
    /// Opens the bet canvas with the online container and points AjusteaPuesta at this container's
    /// input field and slider. transform.Find matches child names exactly, so renaming either child
    /// breaks the lookup.
    /// </summary>
    public void ApuestaRematch()
    {
        cvApuesta.SetActive(true);
        containerTuto.SetActive(false);
        containerOnline.SetActive(true);
        // Clears the challenge's distractores list so that a rematch starts from an empty list.
        Singleton<AjusteaPuesta>.instance.challenge.distractores.Clear();
        Singleton<AjusteaPuesta>.instance.inputText = containerOnline.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
        Singleton<AjusteaPuesta>.instance.sliderBet = containerOnline.transform.Find("Slider").GetComponent<Slider>();
        // OnEnable is called directly so that AjusteaPuesta runs its setup again with the new
        // input and slider.
        Singleton<AjusteaPuesta>.instance.OnEnable();
    }

    public void HideApuesta()
    {
        cvApuesta.SetActive(false);
    }

    public void clickContinueLevel()
    {
        // Tutorial step 5 is the final tutorial win; continuing from it opens the bet canvas
        // instead of leaving the scene.
        if (Singleton<TutorialManager>.instance.pasoTuto == 5)
        {
            cvApuesta.SetActive(true);
        }
        else
        {
            if (!gm.userData.isLogged)
            {
                // Guests get the login prompt; the end-pose camera is hidden so the prompt is not
                // drawn over the frozen player.
                cvLoggeate.SetActive(true);
                finalCamera.gameObject.SetActive(false);
            }
            else
            {
                bossToInstantiate = false;
                Time.timeScale = 1f;
                if (shareFacebook)
                {
                    print("compartio en facebook");
                    FBManager.Instance.Share(URLs.urlShareVictory);
                }
                // Returns to the scene the challenge came from when there is one, and to the feed
                // otherwise.
                if (string.IsNullOrEmpty(gm.prevChallengeScene))
                {
                    Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.FEED];
                }
                else
                {
                    Singleton<ScreenManager>.instance.sceneName = gm.prevChallengeScene;
                }
                Singleton<ScreenManager>.instance.chargeLoading = true;
            }
            
        }

    }
    #endregion

    #region machine

    /// <summary>
    /// Receives every GameManager state change. Several cases call SetGameState again, so states
    /// chain: Start leads to Play or Tutorial, and LostLife leads to Play, Tutorial, Over or
    /// Victory.
    /// </summary>
    public void handler(GameState state)
    {
        switch (state)
        {
            case GameState.Start:
                // Clearing terminado lets the next Over or Victory run its end sequence.
                terminado = false;
                hideCanvas();
                cvPlay.SetActive(true);
                // A pending boss with no intro yet waits in waitIntro, which finishes the setup
                // once bossIntro is raised.
                if (!bossIntro && bossToInstantiate)
                {
                    // Normal time is restored so the boss intro can play before play begins.
                    Time.timeScale = 1f;
                    StartCoroutine(waitIntro());
                }
                else
                {
                    // The background texture name is the only tutorial marker here: "Tutorial"
                    // leads to the Tutorial state and any other name to Play.
                    if (fondo.material.mainTexture.name != "Tutorial")
                    {
                        initVariables();
                        gm.SetGameState(GameState.Play);
                    }
                    else
                    {
                        initVariables();
                        gm.SetGameState(GameState.Tutorial);
                    }
                }
                break;
            case GameState.Tutorial:
                // The tutorial is never scored as a challenge, whatever the previous scene set.
                gm.isChallenge = false;
                hideCanvas();
                // -1 stands for a tutorial that has not started; it becomes step 0, the left-wall
                // coin step.
                if(Singleton<TutorialManager>.instance.pasoTuto == -1)
                {
                    Singleton<TutorialManager>.instance.pasoTuto = 0;
                }
                // The ball stays hidden in the tutorial, and StartCounting enables its renderer
                // and collider without activating it.
                ballGO.SetActive(false);
                StartCoroutine(StartCounting());
                break;
            case GameState.Play:
                hideCanvas();
                ItemBH.SetActive(true);
                ballGO.SetActive(true);
                StartCoroutine(StartCounting());
                break;
            case GameState.Pause:
                // The counter animator goes idle and time stops; Time.timeScale 0 also halts
                // FixedUpdate, and with it the timer.
                counterAnimator.SetTrigger("isIdle");
                Time.timeScale = 0;
                hideCanvas();
                break;
            case GameState.Over:
                // Only the first Over or Victory per round continues past this guard.
                if (terminado) return;
                terminado = true;
                // Stops CorreMonedas at its next check.
                Singleton<TutorialManager>.instance.coinsAvailable = false;
                hideCanvas();
                // Finds one object tagged ObstacleDown and hides it; any further objects with that
                // tag stay active.
                if (GameObject.FindGameObjectWithTag("ObstacleDown"))
                {
                    GameObject.FindGameObjectWithTag("ObstacleDown").SetActive(false);
                }
                // The ball is hidden and its collider disabled, so nothing more can be scored or
                // lost during the end sequence.
                ballGO.GetComponent<SpriteRenderer>().enabled = false;
                ballGO.GetComponent<CircleCollider2D>().enabled = false;
                // finishGame waits with WaitForSeconds, which runs on scaled time, so time must
                // run for the end screen to appear.
                Time.timeScale = 1f;
                // Adds any tutorial challenge bet to coinValue before the totals are shown.
                setValuesGame();
                StartCoroutine(finishGame(cvOver,2.5f));
                break;
            case GameState.LostLife:
                AudioController.Play(Settings.listAudios[AUDIOS.RECIBEGOLPE]);
                // Time stops at the hit; the branches below decide whether play resumes or the
                // match ends.
                Time.timeScale = 0f;
                lives--;
                if (lives <= 0)
                {
                    // A challenge at zero lives ends the run. A first challenge (alreadyOpened
                    // false) is a tutorial challenge and wins outright; otherwise the time is sent
                    // and waitResult turns the server's verdict into Victory or Over.
                    if (gm.isChallenge)
                    {
                        if (gm.userData.alreadyOpened)
                        {
                            // A fresh result object with an empty msg, which waitResult polls
                            // until it is filled in.
                            viewChallengeResult = new ViewChallengeResult();
                            // The score is whole seconds: 83.7 seconds played sends 83.
                            Singleton<Cloud>.instance.SendResultChallenge(gm.userData.mainId, (int)timerSec);
                            StartCoroutine(waitResult());
                        }
                        else
                        {
                            gm.SetGameState(GameState.Victory);
                        }
                        break;
                    }
                    else if (gm.isInfinite)
                    {
                        gm.SetGameState(GameState.Over);
                        break;
                    }
                }
                if(fondo.material.mainTexture.name == "Tutorial")
                {
                    // The tutorial gives back the life it just took, so it never runs out.
                    lives++;
                    gm.SetGameState(GameState.Tutorial);
                }
                else
                {
                    gm.SetGameState(GameState.Play);
                }
                // Icons and positions are reset after the state change, so the ball and player
                // restart from their start positions while the countdown runs.
                setLives(lives);
                RegresaValores();
                break;
            case GameState.Victory:
                // Same end sequence as Over but with the winner canvas; the shared terminado guard
                // stops Over and Victory from both running.
                if (terminado) return;
                terminado = true;
                Singleton<TutorialManager>.instance.coinsAvailable = false;
                hideCanvas();
                if (GameObject.FindGameObjectWithTag("ObstacleDown"))
                {
                    GameObject.FindGameObjectWithTag("ObstacleDown").SetActive(false);
                }
                ballGO.GetComponent<SpriteRenderer>().enabled = false;
                ballGO.GetComponent<CircleCollider2D>().enabled = false;
                Time.timeScale = 1f;
                setValuesGame();
                StartCoroutine(finishGame(cvWinner, 2.5f));
                break;
        }
    }
    #endregion

    #region Unity Callback
    /// <summary>
    /// Sets up the mode before Start. Levels read everything from the scenario XML; infinite mode
    /// writes fixed starting tuning and builds the first world. In both, handler is subscribed
    /// last.
    /// </summary>
    void Awake()
    {
        gm = GameManager.Instance;
        // Dressing the character downloads in the background and may finish after play has begun.
        StartCoroutine(ArmaCharacter());
        if (!gm.isInfinite)
        {
            // SingleOrDefault yields null when no background matches and throws when more than one
            // does; the next line then reads sprite from that result.
            Fondos fondoElegido = fondos.Where(x => x.nombre == Singleton<ScreenManager>.instance.ScenarioACargar.Attribute("Fondo").Value).SingleOrDefault();
            this.fondo.material.mainTexture = fondoElegido.sprite;
            // short.Parse throws on a missing or non-numeric attribute, which stops Awake before
            // handler is subscribed.
            nLevel = short.Parse(Singleton<ScreenManager>.instance.ScenarioACargar.Attribute("nLevel").Value);
            nWorld = short.Parse(Singleton<ScreenManager>.instance.ScenarioACargar.Attribute("nWorld").Value);
            nWorldLevels = short.Parse(Singleton<ScreenManager>.instance.ScenarioACargar.Attribute("nWorldLevels").Value);
            // Any non-zero value turns the boss on.
            bossEnabled = short.Parse(Singleton<ScreenManager>.instance.ScenarioACargar.Attribute("boossEnabled").Value) != 0;
            IEnumerable<XElement> objElements = Singleton<ScreenManager>.instance.ScenarioACargar.Elements("Objeto");
            foreach (XElement xe in objElements)
            {
                Objetos obj = objetos.Where(x => x.nombre == xe.Attribute("Nombre").Value).SingleOrDefault();
                GameObject objInstantiate = Instantiate(obj.objeto);
                // Any object whose Nombre starts with "Ball" becomes the game ball and the arrow's
                // target; with several, the last one wins. Substring(0, 4) throws for names
                // shorter than four characters.
                if(xe.Attribute("Nombre").Value.Substring(0, 4) == "Ball")
                {
                    ballGO = objInstantiate;
                    GameObject.Find("arrowBall").GetComponent<ArrowFollow>().ballGO = ballGO;
                }
            }
            // Only non-tutorial levels ramp difficulty; the tutorial keeps a fixed, gentle drag,
            // gravity and speed.
            if(fondo.material.mainTexture.name != "Tutorial")
            {
                StartCoroutine(UpdateSettings());
            }
            else
            {
                levelSettings.linearDragBall = 0.4f;
                levelSettings.usrGravityScale = 0.6f;
                levelSettings.usrSpeed = 1.5f;
            }
            AudioController.PlayMusic(fondo.material.mainTexture.name == "Tutorial"? Settings.listAudios[AUDIOS.BIGBANG] : Settings.listAudios[AUDIOS.FUTURISTA]);
        }
        else
        {
            // Infinite mode is never a challenge. These values are the start of the ramp that
            // UpdateSettings tightens every frequencyUpdateSettings seconds.
            gm.isChallenge = false;
            levelSettings.speedItemUp = 0.5f;
            levelSettings.speedItemDown = 0.5f;
            levelSettings.ballHeadForce = 15.3f;
            levelSettings.frequencyCoins = 15f;
            levelSettings.linearDragBall = 0.4f;
            levelSettings.usrGravityScale = 0.6f;
            levelSettings.usrSpeed = 1.5f;
            levelSettings.frequencyUpdateSettings = 20f;
            levelSettings.frequencyFirstUpdateEnemies = 10f;
            levelSettings.frequencyUpdateEnemies = 30f;
            levelSettings.tiredBossTime = 10f;
            levelSettings.durationDirty = 2f;
            levelSettings.nMassiveAttack = 5;

            PlayerMove.scaleScreenWorld = levelSettings.usrSpeed;
            StartCoroutine(UpdateSettings());
            // The first enemy wave comes after frequencyFirstUpdateEnemies seconds; later waves
            // use frequencyUpdateEnemies.
            StartCoroutine(UpdateEnemies(levelSettings.frequencyFirstUpdateEnemies));
            ArmaEscenarioInfinito();
        }
        // OnDestroy and OnApplicationQuit remove this subscription.
        gm.handler += handler;
    }
    /// <summary>
    /// Needs ballGO to exist, because the trail is read from the ball's first child; Awake sets it
    /// from the level objects or the infinite world.
    /// </summary>
    void Start()
    {
        // The continue button shows a rewarded ad, and HandleShowResult applies the reward.
        if (m_Button)
            m_Button.onClick.AddListener(ShowAd);
        psTrail = ballGO.transform.GetChild(0).GetComponent<ParticleSystem>();
        playerTransform = playerGO.transform;
        counterAnimator = counterStartGameGO.GetComponent<Animator>();
        hideCanvas();
        // Levels without a boss start after a two-second delay; boss levels wait for the boss
        // animation to raise animBossFinish.
        if (!bossEnabled)
        {
            StartCoroutine(GoToStartState());
        }
    }
    /// <summary>
    /// Relays static flags from other scripts into state changes, runs the ball trail, updates the
    /// clock and handles challenge coins.
    /// </summary>
    void Update()
    {
        // Cleared after the call, so one signal gives one Start.
        if (animBossFinish)
        {
            gm.SetGameState(GameState.Start);
            animBossFinish = false;
        }
        if (bossReadyToAppear)
        {
            // Hands the boss start over to BossController once, through its static bossSet flag.
            if (!BossController.bossSet)
            {
                bossReadyToAppear = false;
                BossController.bossSet = true;
            }
        }
        if (gm.gameState == GameState.Play || gm.gameState == GameState.Tutorial)
        {
            // The trail plays only at full time, so it stays still during the frozen countdown.
            if (Time.timeScale >= 1 && ballGO != null)
            {
                if (!psTrail.isPlaying)
                {
                    psTrail.Play();

                }
            }

            // Minutes and seconds are floored and padded: timerSec 125.4 shows "02:05".
            string minutes = Mathf.Floor(timerSec / 60).ToString("00");//Minutes
            string seconds = Mathf.Floor(timerSec % 60).ToString("00");//Seconds

            temporizador.text = minutes + ":" + seconds;
            // Challenges drop a coin at 45, 90 and 135 seconds. (int)timerSec stays at 45 for a
            // whole second, so the latch stops repeat spawns; it is cleared two seconds later,
            // when the clock has passed the mark.
            if((int)timerSec == 45 || (int)timerSec == 90 || (int)timerSec == 135)
            {
                if (!challengeCoinInstance && gm.isChallenge)
                {
                    challengeCoinInstance = true;
                    InstantiateCoinV2();
                    Invoke("ActiveCoinChallenge", 2f);
                }
            }

            // A dead boss wins levels and challenges, but not infinite mode, whose bosses do not
            // end the run.
            if (bossIsDead && !gm.isInfinite)
            {
                gm.SetGameState(GameState.Victory);
            }

        }
        else
        {
            if (psTrail.isPlaying)
            {
                psTrail.Stop();
            }
        }

    }
    /// <summary>
    /// FixedUpdate does not run while timeScale is 0, so pauses, hits and countdowns add nothing to
    /// timerSec.
    /// </summary>
    void FixedUpdate()
    {
        if (gm.gameState == GameState.Play || gm.gameState == GameState.Tutorial)
        {
            timerSec += Time.deltaTime;
        }
        // Both tutorial steps are checked in one pass; a step 0 finished here is followed at once
        // by the step 1 check, which needs two collected coins.
        if(gm.gameState == GameState.Tutorial)
        {
            if (Singleton<TutorialManager>.instance.pasoTuto == 0)
            {
                if(coinNumberIcon == 1)
                {
                    Singleton<TutorialManager>.instance.FinishStep();
                }
            }
            if(Singleton<TutorialManager>.instance.pasoTuto == 1)
            {
                if (coinNumberIcon == 2)
                {
                    Singleton<TutorialManager>.instance.FinishStep();
                }
            }
        }
    }
    #endregion

    #region Animation
    /// <summary>
    /// Waits until the loading screen has finished, then freezes time and starts the countdown
    /// animation; physics and the timer stay stopped from here on.
    /// </summary>
    IEnumerator StartCounting()
    {
        while (Singleton<ScreenManager>.instance.isLoading)
        {
            yield return null;
        }
        Time.timeScale = 0;
        // Re-enables the ball that the end sequence may have hidden, even when the ball object
        // itself is inactive, as in the tutorial.
        ballGO.GetComponent<SpriteRenderer>().enabled = true;
        ballGO.GetComponent<CircleCollider2D>().enabled = true;
        counterAnimator.SetTrigger("isCounting");
    }
    #endregion

    /// <summary>
    /// Each uniform and shoes texture is written to two renderers, so both copies always match.
    /// </summary>
    public Renderer curUniform;
    public Renderer curUniform2;
    public Renderer curShoes;
    public Renderer curShoes2;
    public GameObject body;
    public GameObject head;
    /// <summary>
    /// Bundles are kept so that OnDestroy and OnApplicationQuit can unload them.
    /// </summary>
    AssetBundle abHead;
    AssetBundle abUniform;
    AssetBundle abShoes;
    /// <summary>
    /// Items with id 0 or less are ignored. If the head pack also matches the shoes id, dressing
    /// ends there. Otherwise a separate pass handles the uniform and then the shoes. A pack that
    /// fails to download changes nothing.
    /// </summary>
    IEnumerator ArmaCharacter()
    {
        foreach (ViewCharacter item in gm.userData.characters)
        {
            if (item.id > 0)
            {
                if (item.id == gm.userData.idHead)
                {
                    // yield return StartCoroutine waits until the download is done. abHead is null
                    // only when it failed, and in that case the uniform and shoes from this pack
                    // are skipped.
                    yield return StartCoroutine(InstantiateObject(item));
                    // One item may carry several slots. With idHead, idUniform and idShoes all
                    // equal to 7, a single download dresses head, uniform and shoes and the
                    // coroutine stops. With idHead 7 and idUniform 9, the second pass downloads
                    // pack 9.
                    if (item.id == gm.userData.idUniform && abHead != null)
                    {
                        ObjectUniform(item, abHead);
                    }
                    if (item.id == gm.userData.idShoes && abHead != null)
                    {
                        ObjectShoes(item, abHead);
                        yield break;
                    }
                    break;
                }
            }
        }
        // This pass runs even if the uniform was already applied from the head pack; it stops at
        // the first item whose id is the uniform id.
        foreach (ViewCharacter item in gm.userData.characters)
        {
            if (item.id > 0)
            {
                if (item.id == gm.userData.idUniform)
                {
                    yield return StartCoroutine(InstantiateObjectUniform(item));
                    if (item.id == gm.userData.idShoes && abUniform != null)
                    {
                        ObjectShoes(item, abUniform);
                        yield break;
                    }
                    break;
                }
            }
        }
        // Reached only when no earlier pack also supplied the shoes.
        foreach (ViewCharacter item in gm.userData.characters)
        {
            if (item.id > 0)
            {
                if (item.id == gm.userData.idShoes)
                {
                    yield return StartCoroutine(InstantiateObjectShoes(item));
                    break;
                }
            }
        }
    }
    #region Costumize Character

    /// <summary>
    /// Replaces the head model with the one in the item's bundle and points the body animator and
    /// PlayerMove at it.
    /// </summary>
    IEnumerator InstantiateObject(ViewCharacter vc)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        // With version 0, LoadFromCacheOrDownload reuses any cached copy of this url stored with
        // that version.
        WWW www = WWW.LoadFromCacheOrDownload(vc.url, 0);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }
        abHead = www.assetBundle;
        // The old head is destroyed before the new one is created, and the head field then refers
        // to the new instance.
        Destroy(head);
        head = Instantiate(abHead.LoadAsset<GameObject>(vc.nameCharacter));
        // The body's animator gets the override controller named "bControler" plus the character
        // name from the same bundle.
        AnimatorOverrideController aoc = abHead.LoadAsset<AnimatorOverrideController>("bControler" + vc.nameCharacter);
        body.GetComponent<Animator>().runtimeAnimatorController = aoc;
        // The head is parented to the MainPlayer object and its local transform reset, so it sits
        // exactly on the player.
        head.transform.parent = GameObject.FindGameObjectWithTag("MainPlayer").transform;
        head.transform.localScale = Vector3.one;
        head.transform.localPosition = Vector3.zero;
        head.transform.localRotation = Quaternion.identity;
        // The body takes the head's texture, so both parts share one skin.
        body.GetComponentInChildren<Renderer>().material.mainTexture = head.GetComponentInChildren<Renderer>().material.mainTexture;
        // Points PlayerMove's anim at the new head, so triggers such as vortex and defeated reach
        // the new model.
        GameObject.FindGameObjectWithTag("MainPlayer").GetComponent<PlayerMove>().anim = head.GetComponent<Animator>();
        
    }
    IEnumerator InstantiateObjectUniform(ViewCharacter vc)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        WWW www = WWW.LoadFromCacheOrDownload(vc.url, 0);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }
        abUniform = www.assetBundle;
        // The same texture, named by nameUniform, goes on both uniform renderers.
        curUniform.material.mainTexture = curUniform2.material.mainTexture = abUniform.LoadAsset<Texture>(vc.nameUniform);
    }
    void ObjectUniform(ViewCharacter vc, AssetBundle ab)
    {
        curUniform.material.mainTexture = curUniform2.material.mainTexture = ab.LoadAsset<Texture>(vc.nameUniform);
    }
    IEnumerator InstantiateObjectShoes(ViewCharacter vc)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        WWW www = WWW.LoadFromCacheOrDownload(vc.url, 0);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            yield break;
        }
        abShoes = www.assetBundle;
        // The shoes texture is also looked up by the item's nameUniform.
        curShoes.material.mainTexture = curShoes2.material.mainTexture = abShoes.LoadAsset<Texture>(vc.nameUniform);
    }
    void ObjectShoes(ViewCharacter vc, AssetBundle ab)
    {
        curShoes.material.mainTexture = curShoes2.material.mainTexture = ab.LoadAsset<Texture>(vc.nameUniform);
    }
    #endregion

    /// <summary>
    /// Every frequencyUpdateSettings seconds each value steps toward its bound. Bounds are checked
    /// before the step, so a value may end one step past its bound: tiredBossTime 10 falls by 0.3
    /// while above 3 and ends at about 2.8, and durationDirty 2 rises to about 9.2.
    /// </summary>
    IEnumerator UpdateSettings()
    {
        yield return new WaitForSeconds(levelSettings.frequencyUpdateSettings);
        if(levelSettings.speedItemUp < 2.5f)
        {
            levelSettings.speedItemUp += 0.1f;
        }
        if (levelSettings.speedItemDown < 2.5f)
        {
            levelSettings.speedItemDown += 0.1f;
        }
        if (levelSettings.ballHeadForce < 17.5f)
        {
            levelSettings.ballHeadForce += 0.1f;
        }
        // Drag falls by 0.1 while it is at least 0.2, then by 0.01 while it is at least 0.02.
        if(levelSettings.linearDragBall >= 0.2f)
        {
            levelSettings.linearDragBall -= 0.1f;
        }else if(levelSettings.linearDragBall >= 0.02f)
        {
            levelSettings.linearDragBall -= 0.01f;
        }
        // Gravity rises 0.1 per step: from 0.6 it takes about 24 steps to reach 3, roughly eight
        // minutes at 20-second steps.
        if (levelSettings.usrGravityScale < 3)
        {
            levelSettings.usrGravityScale += 0.1f;
        }
        if(levelSettings.tiredBossTime > 3)
        {
            levelSettings.tiredBossTime -= 0.3f;
        }
        if(levelSettings.durationDirty < 9)
        {
            levelSettings.durationDirty += 0.3f;
        }
        if(levelSettings.nMassiveAttack < 30)
        {
            levelSettings.nMassiveAttack ++;
        }
        // Each new value is written straight onto the current ball, so the ball in play speeds up
        // in place.
        ballGO.GetComponent<Rigidbody2D>().drag = levelSettings.linearDragBall;
        ballGO.GetComponent<Rigidbody2D>().gravityScale = levelSettings.usrGravityScale;
        PlayerMove.scaleScreenWorld = levelSettings.usrSpeed;
        // Each run starts its successor, so the chain keeps going as long as this object exists.
        StartCoroutine(UpdateSettings());
    }

    /// <summary>
    /// One enemy step: while no boss is pending it queues a coin after frequencyCoins seconds and
    /// adds the next enemy of the current world, then it schedules the next step.
    /// </summary>
    IEnumerator UpdateEnemies(float frequencyUpdate)
    {
        yield return new WaitForSeconds(frequencyUpdate);
        if (!bossToInstantiate)
        {
            Invoke("InstantiateCoinV2", levelSettings.frequencyCoins);
            // The first lap of worlds swaps enemies: with one present, it is marked to go and the
            // next takes its place.
            if (repeticion == 0)
            {
                // With no enemies present, the next enemy is spawned whatever the lap.
                if (GameObject.FindGameObjectsWithTag("EnemieObject").Length == 0)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 1)
                {
                    GameObject.FindGameObjectWithTag("EnemieObject").GetComponentInChildren<EnemyController>().destroyEnemie = true;
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 2)
                {
                    GameObject.FindGameObjectWithTag("EnemieObject").GetComponentInChildren<EnemyController>().destroyEnemie = true;
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
            }
            else if (repeticion == 1)
            {
                if (GameObject.FindGameObjectsWithTag("EnemieObject").Length == 0)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 1)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 2)
                {
                    GameObject[] enemies = GameObject.FindGameObjectsWithTag("EnemieObject");
                    foreach(GameObject enemy in enemies)
                    {
                        enemy.GetComponentInChildren<EnemyController>().destroyEnemie = true;
                    }
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
            }
            else
            {
                if (GameObject.FindGameObjectsWithTag("EnemieObject").Length == 0)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 1)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
                else if (nEnemie == 2)
                {
                    Instantiate(mundos[nWorldInfinito].enemies[nEnemie]);
                    nEnemie += 1;
                }
            }
        }
        // After the third enemy, nEnemie is 3 and steps with enemies present spawn nothing, until
        // CompleteVortex resets the count for the next world.
        StartCoroutine(UpdateEnemies(levelSettings.frequencyUpdateEnemies));
    }

    #region Infinite Gameplay
    /// <summary>
    /// Index of the current infinite world in mundos.
    /// </summary>
    public int nWorldInfinito;
    /// <summary>
    /// Number of full laps through mundos; it chooses how UpdateEnemies replaces or stacks enemies.
    /// </summary>
    public int repeticion;
    private int nEnemie;
    /// <summary>
    /// Runs two seconds into the vortex: it clears the old world's enemies, boss items and scenery
    /// by tag, moves to the next world and builds it.
    /// </summary>
    public void CompleteVortex()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("EnemieObject");
        GameObject[] bossItems = GameObject.FindGameObjectsWithTag("BossItem");
        GameObject[] stetics = GameObject.FindGameObjectsWithTag("SteticObject");
        foreach (GameObject enemy in enemies)
        {
            Destroy(enemy);
        }
        foreach (GameObject item in bossItems)
        {
            Destroy(item);
        }
        foreach (GameObject stetic in stetics)
        {
            Destroy(stetic);
        }
        // With 7 worlds, index 6 wraps to 0 and repeticion rises by one.
        if(nWorldInfinito < mundos.Count - 1)
        {
            nWorldInfinito ++;
        }
        else
        {
            nWorldInfinito = 0;
            repeticion ++;
        }
        print(nWorldInfinito);
        nEnemie = 0;
        ArmaEscenarioInfinito();
    }
    /// <summary>
    /// Runs four seconds into the vortex and returns control: time, HUD, player position and scale,
    /// gravity and the new ball.
    /// </summary>
    public void FinishVortex()
    {
        vortex.gameObject.SetActive(false);
        Time.timeScale = 1f;
        cvPlay.SetActive(true);
        RegresaValores();
        playerGO.GetComponent<Rigidbody2D>().gravityScale = 2;
        ballGO.SetActive(true);
        inTransition = false;
    }

    public ParticleSystem vortex;
    /// <summary>
    /// Starts the vortex between infinite worlds. It stops world sounds, pulls the player into the
    /// vortex and schedules CompleteVortex at 2 seconds and FinishVortex at 4 seconds.
    /// </summary>
    public void EfectoTransicion()
    {
        inTransition = true;
        hideCanvas();
        AudioController.Play(Settings.listAudios[AUDIOS.VORTEX]);
        if(Singleton<BossController>.instance != null)
        { 
            foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory(Singleton<BossController>.instance.audioCategory))
            {
                audioObject.Stop();
            }
        }
        foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory("Voladores"))
        {
            audioObject.Stop();
        }
        foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory("Terrestres"))
        {
            audioObject.Stop();
        }
        vortex.gameObject.SetActive(true);
        // z -17 keeps the player drawn in front while it shrinks.
        playerGO.transform.position = new Vector3(playerGO.transform.position.x, playerGO.transform.position.y, -17f);
        // After a one-second delay the player shrinks to zero and slides to the origin over one
        // second, so it has vanished when CompleteVortex swaps the world.
        iTween.ScaleTo(playerGO, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 1, "delay", 1, "easetype", iTween.EaseType.linear));
        iTween.MoveTo(playerGO, iTween.Hash("x", 0, "y", 0, "time", 1, "delay", 1, "easetype", iTween.EaseType.linear));
        playerGO.GetComponent<PlayerMove>().anim.SetTrigger("vortex");
        playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("vortex");
        // Zero gravity stops the player falling while it is tweened; FinishVortex sets it back to
        // 2.
        playerGO.GetComponent<Rigidbody2D>().gravityScale = 0;
        Invoke("CompleteVortex", 2f);
        Invoke("FinishVortex", 4f);
    }

    /// <summary>
    /// Flips the share choice and its check mark together.
    /// </summary>
    public void ShareFaceBook()
    {
        if (!shareFacebook)
        {
            shareFacebook = true;
            checkShareFB.SetActive(true);
        }
        else
        {
            shareFacebook = false;
            checkShareFB.SetActive(false);
        }
    }

    /// <summary>
    /// Shown by finishGame for the end pose and hidden again when play continues.
    /// </summary>
    public Camera finalCamera;
    int nEnemigosCumulados;
    /// <summary>
    /// The background texture name decides tutorial handling and music, so it works as both visuals
    /// and mode marker.
    /// </summary>
    public MeshRenderer fondo;
    /// <summary>
    /// Builds the current infinite world: a random background, a new ball tuned to the current
    /// ramp, rewired trail and arrow, cleared coin icons, scenery and the world's music.
    /// </summary>
    void ArmaEscenarioInfinito()
    {
        if(multiplicadorCoinsInfinite < 28)
        {
            multiplicadorCoinsInfinite ++;
        }
        bossToInstantiate = false;
        // Random.Range on ints excludes the upper bound, so any background of the world can be
        // chosen.
        fondo.material.mainTexture = mundos[nWorldInfinito].fondos[Random.Range(0, mundos[nWorldInfinito].fondos.Length)];
        ballGO = Instantiate(mundos[nWorldInfinito].ball);
        ballGO.GetComponent<Rigidbody2D>().drag = levelSettings.linearDragBall;
        ballGO.GetComponent<Rigidbody2D>().gravityScale = levelSettings.usrGravityScale;
        ballGO.GetComponent<SpriteRenderer>().enabled = true;
        ballGO.GetComponent<CircleCollider2D>().enabled = true;
        psTrail = ballGO.transform.GetChild(0).GetComponent<ParticleSystem>();
        ArrowFollow arrowFollow = GameObject.Find("arrowBall").GetComponent<ArrowFollow>();
        arrowFollow.ballGO = ballGO;
        // The arrow gets the ball object, transform and body, so it tracks the new ball.
        arrowFollow.ballTransform = ballGO.GetComponent<Transform>();
        arrowFollow.ballRb = ballGO.GetComponent<Rigidbody2D>();
        foreach (GameObject coin in coinsIcon)
        {
            coin.SetActive(false);
        }
        coinNumberIcon = 0;
        for (int i = 0; i < mundos[nWorldInfinito].steticObjects.Length; i++)
        {
            Instantiate(mundos[nWorldInfinito].steticObjects[i]);
            // The scenery object named Rayo also plays the RAYO clip when it is created.
            if (mundos[nWorldInfinito].steticObjects[i].name == "Rayo")
            {
                AudioController.Play(Settings.listAudios[AUDIOS.RAYO]);
            }
        }
        // Each case stops the ambient loop started by the case before it in this list, then starts
        // its own music and loop.
        switch (fondo.material.mainTexture.name)
        {
            case "Prehistoria_Dia":
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.PREHISTORIA]);
                break;
            case "Hielo":
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.HIELO]);
                AudioController.Play(Settings.listAudios[AUDIOS.NIEVE]);
                break;
            case "Antigua_Dia":
                AudioController.Stop(Settings.listAudios[AUDIOS.NIEVE]);
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.ANTIGUA]);
                AudioController.Play(Settings.listAudios[AUDIOS.ARENA]);
                break;
            case "Piratas_Fondo":
                AudioController.Stop(Settings.listAudios[AUDIOS.ARENA]);
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.PIRATAS]);
                AudioController.Play(Settings.listAudios[AUDIOS.LLUVIA]);
                break;
            case "Edad_Media":
                AudioController.Stop(Settings.listAudios[AUDIOS.LLUVIA]);
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.MEDIA]);
                AudioController.Play(Settings.listAudios[AUDIOS.HUMOVERDE]);
                break;
            case "Western":
                AudioController.Stop(Settings.listAudios[AUDIOS.HUMOVERDE]);
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.WESTERN]);
                AudioController.Play(Settings.listAudios[AUDIOS.TORBELLINO]);
                break;
            case "Steam":
                AudioController.Stop(Settings.listAudios[AUDIOS.TORBELLINO]);
                AudioController.PlayMusic(Settings.listAudios[AUDIOS.STEAM]);
                AudioController.Play(Settings.listAudios[AUDIOS.FUGAGAS]);
                break;

        }
    }
    #endregion

    /// <summary>
    /// Unload(false) frees the bundles but keeps assets already loaded from them. Splash is sent
    /// while handler is still subscribed, and it matches no case there.
    /// </summary>
    void OnDestroy()
    {
        if(abHead != null)
        {
            abHead.Unload(false);
        }
        if (abUniform != null)
        {
            abUniform.Unload(false);
        }
        if (abShoes != null)
        {
            abShoes.Unload(false);
        }
        levelSettings = null;
        gm.SetGameState(GameState.Splash);
        gm.handler -= handler;
    }

    /// <summary>
    /// Same cleanup as OnDestroy, for when the application quits during gameplay.
    /// </summary>
    void OnApplicationQuit()
    {
        if (abHead != null)
        {
            abHead.Unload(false);
        }
        if (abUniform != null)
        {
            abUniform.Unload(false);
        }
        if (abShoes != null)
        {
            abShoes.Unload(false);
        }
        levelSettings = null;
        gm.SetGameState(GameState.Splash);
        gm.handler -= handler;
    }

    /// <summary>
    /// Callers hide everything first and then enable the one canvas they need.
    /// </summary>
    void hideCanvas()
    {
        cvPlay.SetActive(false);
        cvOver.SetActive(false);
        cvWinner.SetActive(false);
        cvApuesta.SetActive(false);
        cvTutorial.SetActive(false);
        cvLoggeate.SetActive(false);
    }
    #region CoinsFunction

    /// <summary>
    /// A tutorial challenge bet is added to the round's coins once and then zeroed: 12 coins and a
    /// bet of 50 show 62.
    /// </summary>
    void setValuesGame()
    {
        coinValue += gm.tutoChallengeBet;
        gm.tutoChallengeBet = 0;
        txtCoinWin.text = txtCoinLose.text = coinValue.ToString();

    }

    /// <summary>
    /// Tutorial step 0 places the coin 0.9 inside the left wall and step 1 0.9 inside the right
    /// wall; other steps pick a random x with a 0.2 margin from each wall.
    /// </summary>
    void InstantiateCoinV2()
    {
        if (Singleton<TutorialManager>.instance.pasoTuto == 0)
        {
            coinPosition.x = leftWall.position.x + 0.9f;
        }else if(Singleton<TutorialManager>.instance.pasoTuto == 1)
        {
            coinPosition.x = rightWall.position.x - 0.9f;
        }
        else
        {
            coinPosition.x = UnityEngine.Random.Range(leftWall.position.x + 0.2f, rightWall.position.x - 0.2f);

        }
        Instantiate(coin, coinPosition, Quaternion.identity);
    }
    /// <summary>
    /// Called through Invoke by name from Update; it reopens the latch for the next challenge coin
    /// mark.
    /// </summary>
    void ActiveCoinChallenge()
    {
        challengeCoinInstance = false;
    }

    #endregion

    /// <summary>
    /// Puts ball and player back after a hit or vortex without touching lives or timer; the player
    /// y rule is the same as in initVariables.
    /// </summary>
    void RegresaValores()
    {
        ballGO.transform.position = ballStartPosition;
        ballGO.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        playerGO.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        playerGO.transform.localScale = new Vector3(2f, 2f, 2f);
        if (playerStartPosition.y > playerTransform.position.y)
        {
            playerTransform.position = new Vector3(playerStartPosition.x, playerTransform.position.y, playerTransform.position.z);
        }
        else
        {
            playerTransform.position = playerStartPosition;
        }
    }

    #region ADS
    /// <summary>
    /// Set once an ad is watched to the end.
    /// </summary>
    public bool anunciosVistos;
    void ShowAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(placementId, options);

    }

    /// <summary>
    /// A finished ad adds two lives and then runs LostLife, which takes one: from 0 lives that
    /// gives 2 and then 1, so play resumes instead of ending.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            anunciosVistos = true;
            // Cleared so that a later Over or Victory can run the end sequence again.
            terminado = false;
            lives = lives + 2;
            cvPlay.SetActive(true);
            gm.SetGameState(GameState.LostLife);
            // Undoes finishGame's end pose: gravity, constraints, animators, shadow and the end
            // camera.
            Rigidbody2D rb = playerGO.GetComponent<Rigidbody2D>();
            playerGO.GetComponent<PlayerMove>().anim.Rebind();
            playerGO.GetComponent<PlayerMove>().animBody.Rebind();
            rb.gravityScale = 2;
            rb.constraints = RigidbodyConstraints2D.None;
            rb.freezeRotation = true;
            playerGO.transform.Find("shadow").gameObject.SetActive(true);
            finalCamera.gameObject.SetActive(false);
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");

        }
    }
    #endregion

    

    /// <summary>
    /// WaitForSeconds uses scaled time, so the delay stretches if time is slowed.
    /// </summary>
    IEnumerator GoToStartState()
    {
        yield return new WaitForSeconds(2f);
        gm.SetGameState(GameState.Start);
    }

    /// <summary>
    /// Polls each frame until the boss intro is signalled, then resets the flag and starts the
    /// round as the Start state would.
    /// </summary>
    IEnumerator waitIntro()
    {
        while (!bossIntro)
        {
            yield return null;
        }
        bossIntro = false;
        initVariables();
        if (fondo.material.mainTexture.name == "Tutorial")
        {
            gm.SetGameState(GameState.Tutorial);
        }
        else
        {
            gm.SetGameState(GameState.Play);
        }
    }

    /// <summary>
    /// Reached from LostLife, where time is frozen; yield return null still advances each frame.
    /// There is no timeout: it keeps polling until msg is filled.
    /// </summary>
    IEnumerator waitResult()
    {
        if (gm.isChallenge)
        {
            if (gm.userData.alreadyOpened)
            {
                while (string.IsNullOrEmpty(viewChallengeResult.msg))
                {
                    yield return null;
                }
                // "ganado" leads to Victory and "perdido" to Over; any other result also leads to
                // Victory, where finishGame shows the waiting panel.
                switch (viewChallengeResult.result)
                {
                    case "ganado":
                        gm.SetGameState(GameState.Victory);
                        break;
                    case "perdido":
                        gm.SetGameState(GameState.Over);
                        break;
                    default:
                        gm.SetGameState(GameState.Victory);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Static, so the round's coins can be read and changed through the class; zeroed in
    /// initVariables and after finishGame banks them.
    /// </summary>
    public static int coinValue = 0;

    /// <summary>
    /// Cleans up the match, waits time2wait seconds, then fills the end canvas for the mode, banks
    /// the coins and freezes the player in a display pose with time stopped.
    /// </summary>
    IEnumerator finishGame(GameObject cv, float time2wait)
    {
        if (Singleton<BossController>.instance != null)
        {
            foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory(Singleton<BossController>.instance.audioCategory))
            {
                audioObject.Stop();
            }
        }
        foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory("Voladores"))
        {
            audioObject.Stop();
        }
        foreach (AudioObject audioObject in AudioController.GetPlayingAudioObjectsInCategory("Terrestres"))
        {
            audioObject.Stop();
        }
        GameObject[] bossItems = GameObject.FindGameObjectsWithTag("BossItem");
        foreach (GameObject item in bossItems)
        {
            Destroy(item);
        }
        // An invisibility effect gets its body and head shown again; otherwise a slow effect gets
        // the player's original speed back.
        if (GameObject.FindGameObjectWithTag("Invisible") != null)
        {
            GameObject.FindGameObjectWithTag("Invisible").GetComponent<Invisible>().cuerpo.SetActive(true);
            GameObject.FindGameObjectWithTag("Invisible").GetComponent<Invisible>().head.SetActive(true);
        }
        else if (GameObject.FindGameObjectWithTag("PlayerSlow") != null)
        {
            PlayerMove.scaleScreenWorld = GameObject.FindGameObjectWithTag("PlayerSlow").GetComponent<SlowPlayer>().originalVelocity;
        }
        PlayerMove.direction = 1;
        if(currentPUD != null)
        {
            Destroy(currentPUD);
        }
        if (AudioController.IsPlaying(Settings.listAudios[AUDIOS.GENTE]))
        {
            AudioController.Stop(Settings.listAudios[AUDIOS.GENTE]);
        }
        inTransition = true;
        yield return new WaitForSeconds(time2wait);
        inTransition = false;
        // Nothing is shown if the state has changed during the wait.
        if (gm.gameState == GameState.Over || gm.gameState == GameState.Victory)
        {
            // Tutorial step 5 ends the tutorial; isTutoArcade decides between the arcade message
            // and the challenge message.
            if (Singleton<TutorialManager>.instance.pasoTuto == 5)
            {
                AudioController.Play(Settings.listAudios[AUDIOS.MONEDASMUCHAS]);
                Instantiate(coinParticles);
                txtYouGainText.gameObject.SetActive(true);
                objCompletedText.SetActive(true);
                objCoinTuto.SetActive(true);
                if (gm.isTutoArcade)
                {
                    txtYouGainText.text = "Now you can challenge your friends and take their coins";
                    btnsWintutoChall.SetActive(false);
                    btnsWinTutoArcad.SetActive(true);
                    gm.userData.alreadyOpened = true;
                    AudioController.Play(Settings.listAudios[AUDIOS.WIN]);
                    playerGO.GetComponent<PlayerMove>().doVictory();
                }
                else
                {
                    txtYouGainText.text = "You gained " + coinValue.ToString() + " coins for completing the tutorial, now you can challenge the world";
                    btnsWinTutoArcad.SetActive(false);
                    btnsWintutoChall.SetActive(true);
                    txtMainButtonText.text = "Challenge";
                    AudioController.Play(Settings.listAudios[AUDIOS.WIN]);
                    playerGO.GetComponent<PlayerMove>().doVictory();
                }
            }
            else if (gm.isChallenge)
            {
                // A first challenge is the tutorial challenge; marking alreadyOpened makes later
                // challenges send their time to the server.
                if (!gm.userData.alreadyOpened)
                {
                    txtYouGainText.gameObject.SetActive(true);
                    txtYouGainText.text = "You gained " + coinValue.ToString() + " coins for completing the tutorial challenge, now you can challenge the world";
                    btnsWinTutoArcad.SetActive(false);
                    objCompletedText.SetActive(false);
                    objVersus.SetActive(true);
                    btnsWintutoChall.SetActive(true);
                    txtMainButtonText.text = "Continue";
                    gm.userData.alreadyOpened = true;
                    AudioController.Play(Settings.listAudios[AUDIOS.MONEDASMUCHAS]);
                    Instantiate(coinParticles);
                    AudioController.Play(Settings.listAudios[AUDIOS.WIN]);
                    playerGO.GetComponent<PlayerMove>().doVictory();
                }
                else
                {
                    string minutes;
                    string seconds;
                    // viewChallengeResult is the object filled during waitResult.
                    switch (viewChallengeResult.result)
                    {
                        case "ganado":
                            // A won challenge starts with sharing on, so continuing shares unless
                            // the player turns it off.
                            shareFacebook = true;
                            FBManager.Instance.loadImgUser(myProfile);
                            Singleton<Cloud>.instance.CargaImagen(myAvatar, viewChallengeResult.challenger_head_img);
                            Singleton<Cloud>.instance.CargaImagen(rivalProfile, viewChallengeResult.challenged_img);
                            Singleton<Cloud>.instance.CargaImagen(rivalAvatar, viewChallengeResult.challenged_head_img);
                            txtYouGainText.gameObject.SetActive(false);
                            btnsWinTutoArcad.SetActive(false);
                            objCompletedText.SetActive(false);
                            objCoinTuto.SetActive(false);
                            winChallenge.SetActive(true);
                            txtMainButtonText.text = "Continue";
                            btnsWintutoChall.SetActive(true);
                            txtWinChallenge.text = "You win the challenge and gain " + viewChallengeResult.coins.ToString() + " coins";
                            txtCoinsGained.text = viewChallengeResult.coins.ToString();
                            // The stored score is in seconds: 83 shows "01:23".
                            minutes = Mathf.Floor(gm.currentChallenge.score / 60).ToString("00");//Minutes
                            seconds = Mathf.Floor(gm.currentChallenge.score % 60).ToString("00");//Seconds
                            txtTimeScore.text = minutes + ":" + seconds;
                            if (!string.IsNullOrEmpty(gm.userData.fbUserName))
                            {
                                myName.text = gm.userData.fbUserName;
                            }
                            rivalName.text = viewChallengeResult.challenged_name;
                            AudioController.Play(Settings.listAudios[AUDIOS.MONEDASMUCHAS]);
                            Instantiate(coinParticles);
                            AudioController.Play(Settings.listAudios[AUDIOS.WIN]);
                            playerGO.GetComponent<PlayerMove>().doVictory();
                            break;
                        case "perdido":
                            FBManager.Instance.loadImgUser(myProfileLose);
                            Singleton<Cloud>.instance.CargaImagen(myAvatarLose, viewChallengeResult.challenger_head_img);
                            Singleton<Cloud>.instance.CargaImagen(rivalProfileLose, viewChallengeResult.challenged_img);
                            Singleton<Cloud>.instance.CargaImagen(rivalAvatarLose, viewChallengeResult.challenged_head_img);
                            txtYouLoseText.text = "You lose " + viewChallengeResult.coins.ToString() + " coins on the challenge bet";
                            temporizadorFinal.text = temporizador.text;
                            if (!string.IsNullOrEmpty(gm.userData.fbUserName))
                            {
                                myNameLose.text = gm.userData.fbUserName;
                            }
                            rivalNameLose.text = viewChallengeResult.challenged_name;
                            buttonsArcade.SetActive(false);
                            // Only one garbage effect exists at a time; the old one is destroyed
                            // first.
                            if(garbagePaticlesObject != null)
                            {
                                Destroy(garbagePaticlesObject);
                            }
                            garbagePaticlesObject = Instantiate(garbageParticles);
                            AudioController.Play(Settings.listAudios[AUDIOS.LOSE]);
                            // Random.Range(0, 10) gives 0 to 9, so each defeat animation has five
                            // of ten chances.
                            int rnd = Random.Range(0, 10);
                            if (rnd >= 5)
                            {
                                playerGO.GetComponent<PlayerMove>().anim.SetTrigger("defeated");
                                playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("defeated");
                            }
                            else
                            {
                                playerGO.GetComponent<PlayerMove>().anim.SetTrigger("defeated2");
                                playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("defeated2");
                            }
                            // The rematch buttons appear when the result allows one, and the
                            // continue button otherwise.
                            if (viewChallengeResult.isRemachAvailable)
                            {
                                buttonsRematch.SetActive(true);
                            }
                            else
                            {
                                buttonContinue.SetActive(true);
                            }
                            break;
                        default:
                            shareFacebook = false;
                            txtYouGainText.gameObject.SetActive(false);
                            btnsWinTutoArcad.SetActive(false);
                            objCompletedText.SetActive(false);
                            objCoinTuto.SetActive(false);
                            waitChallenge.SetActive(true);
                            txtMainButtonText.text = "Continue";
                            btnsWintutoChall.SetActive(true);
                            // The pending panel shows the bet and then clears it.
                            txtCoinsBet.text = gm.challengeBet.ToString();
                            gm.challengeBet = 0;
                            minutes = Mathf.Floor(gm.currentChallenge.score / 60).ToString("00");//Minutes
                            seconds = Mathf.Floor(gm.currentChallenge.score % 60).ToString("00");//Seconds
                            txtTimeScoreWaiting.text = minutes + ":" + seconds;
                            playerGO.GetComponent<PlayerMove>().anim.SetTrigger("idleFront");
                            playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("idleFront");
                            break;
                    }
                }

            }
            else if (gm.isInfinite)
            {
                if(garbagePaticlesObject != null)
                {
                    Destroy(garbagePaticlesObject);
                }
                garbagePaticlesObject = Instantiate(garbageParticles);
                AudioController.Play(Settings.listAudios[AUDIOS.LOSE]);
                temporizadorFinal.text = temporizador.text;
                
                // Records apply only to users with a mainId. 183.9 seconds against a best of 150
                // stores 183 and reports it; idCampaign 0 uses the report without a campaign id.
                if (gm.userData.mainId > 0)
                {
                    if ((int)timerSec > gm.userData.maxTime)
                    {
                        gm.userData.maxTime = (int)timerSec;
                        if (gm.userData.idCampaign == 0)
                        {
                            Singleton<Cloud>.instance.NoticeCampaign(gm.userData.mainId, gm.userData.maxTime);
                        }
                        else
                        {
                            Singleton<Cloud>.instance.NoticeCampaign(gm.userData.mainId, gm.userData.idCampaign, gm.userData.maxTime);
                        }
                    }
                }
                txtYouLoseText.text = "You get " + coinValue.ToString() + " coins on arcade mode";
                int rnd = Random.Range(0, 10);
                if (rnd >= 5)
                {
                    playerGO.GetComponent<PlayerMove>().anim.SetTrigger("defeated");
                    playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("defeated");
                }
                else
                {
                    playerGO.GetComponent<PlayerMove>().anim.SetTrigger("defeated2");
                    playerGO.GetComponent<PlayerMove>().animBody.SetTrigger("defeated2");
                }
            }
            // Shared by all modes: the round's coins are added, saved, reported and then zeroed so
            // they cannot be counted twice.
            gm.userData.coinsAcumulated += coinValue;
            PersistentUserData.SaveUserData(gm.userData);
            gm.ReportCoins(coinValue, "Arcade", 0);
            coinValue = 0;
            finalCamera.gameObject.SetActive(true);
            // The end pose: no gravity, position frozen, eight times the scale at a fixed spot for
            // finalCamera, shadow hidden.
            Rigidbody2D rb = playerGO.GetComponent<Rigidbody2D>();
            rb.gravityScale = 0;
            rb.constraints = RigidbodyConstraints2D.FreezePosition;
            rb.freezeRotation = true;
            playerGO.transform.localScale = new Vector3(8f, 8f, 8f);
            playerGO.transform.position = new Vector3(-33.71f, 0, 50);
            playerGO.transform.Find("shadow").gameObject.SetActive(false);
            cv.SetActive(true);
            // Time stays stopped until a restart, continue or rewarded ad sets it running again.
            Time.timeScale = 0f;
        }
    }
}
