/*
 * Xunit tests that drive the gameplay scene through whole runs: infinite runs that are lost and
 * restarted, the rewarded-video continue, an arcade level won against the boss, the arcade and
 * challenge tutorials, power-ups, distractors, enemies and moves, and the infinite boss with its
 * vortex. Each test registers the scene from GameplayScene and enters it through ControlScenes or
 * the GameManager. It then plays the events by hand: CountDown before each life, BallOnFloor to
 * lose one, CatchCoin, touches, and SendMessage calls for collisions and triggers. The asserts
 * read the GamePlayBH, the GameManager's user data and the server's records, and several tests end
 * by checking that the engine caught no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : ListTests
{
    /// <summary>
    /// Shortcuts to the static fields that the latest scene build filled.
    /// </summary>
    static GamePlayBH game => GameplayScene.game;
    static TutorialManager tutorial => GameplayScene.tutorial;

    /// <summary>
    /// A run has ended once the end screen is active and viewCoins has emptied; both waits must
    /// succeed.
    /// </summary>
    bool Ended(GameObject screen) => Engine.RunUntil(() => screen.activeSelf) && Engine.RunUntil(() => gm.userData.viewCoins.Count == 0);

    [Fact]
    public void InfiniteRunsAreLostToTheLastLifeAndStoreCoinsAndTheBestTime()
    {
        // The end asserts expect 11 both locally and on the server after the single coin caught
        // below, one more than the 10 given here.
        int ana = SignUp("Ana", 10);
        // The player's kit cannot be downloaded, so the player keeps the look it has.
        gm.userData.characters.Add(new ViewCharacter { id = 7, nameCharacter = "Kit", nameUniform = "kit", url = server.Url + "/bundles-missing/kit" });
        // Head, uniform and shoes all point at id 7, the kit whose bundle cannot be fetched.
        gm.userData.idHead = gm.userData.idUniform = gm.userData.idShoes = 7;
        GameplayScene.Register();
        ControlScenes.instance.GoToInfinito();
        Assert.True(RunUntilScene("GameplayInfinito"));
        // Waits for the kit request to be answered, so the asserts below see the look that was
        // kept after the failed download.
        Assert.True(RunUntilAnswered());
        Assert.True(game.head);
        Assert.Equal("Prehistoria_Dia", game.fondo.material.mainTexture.name);
        Assert.Equal("Ball(Clone)", game.ballGO.name);

        GameplayScene.CountDown();
        Assert.Equal(3, game.lives);
        Assert.True(game.iconLives[0].enabled);
        // After eleven seconds the asserts expect a clone of the first enemy prefab in play and
        // moving.
        Engine.Run(11);
        var enemy = GameObject.FindGameObjectWithTag("EnemieObject");
        Assert.Equal("enemy0(Clone)", enemy.name);
        Assert.True(enemy.GetComponentInChildren<EnemyBH>().speed > 0);
        GameplayScene.CatchCoin();
        Assert.Equal(1, GamePlayBH.coinValue);
        Assert.True(game.coinsIcon[0].activeSelf && game.coinsIcon[3].activeSelf);

        // With lives left, a dropped ball keeps the state at Play and moves the lit life icon from
        // index 0 to index 1.
        GameplayScene.BallOnFloor();
        Assert.Equal(GameState.Play, gm.gameState);
        Assert.Equal(2, game.lives);
        Assert.True(game.iconLives[1].enabled && !game.iconLives[0].enabled);
        GameplayScene.CountDown();
        GameplayScene.BallOnFloor();
        GameplayScene.CountDown();
        GameplayScene.BallOnFloor();
        // The third drop takes the last life, and the state becomes Over.
        Assert.Equal(GameState.Over, gm.gameState);
        Assert.True(Ended(game.cvOver));
        Assert.Equal("You get 1 coins on arcade mode", game.txtYouLoseText.text);
        Assert.Equal((11, 11), (gm.userData.coinsAcumulated, server.Players[0].balance));
        // The campaign is recorded asynchronously, so the test waits until the server has one and
        // the user data holds its id.
        Assert.True(Engine.RunUntil(() => server.Campaigns.Count == 1 && gm.userData.idCampaign == server.Campaigns[0].id));
        // The best time stored locally must equal the endurance the server recorded for the
        // campaign.
        int best = gm.userData.maxTime;
        Assert.Equal(best, server.Campaigns[0].endurance);

        // Restart opens the scene a second time. A 45-second run must then raise the endurance of
        // the same campaign, not add a second one.
        game.clickRestart();
        Assert.True(RunUntilSceneOpened("GameplayInfinito", 2));
        GameplayScene.PlayAndLoseAllLives(45);
        Assert.True(Ended(game.cvOver));
        Assert.True(Engine.RunUntil(() => server.Campaigns[0].endurance > best));
        Assert.Single(server.Campaigns);
        Assert.Equal(ana, server.Campaigns[0].player);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALostRunGoesOnWithOneLifeAfterTheEndScreensRewardedVideo()
    {
        SignUp("Ana", 10);
        GameplayScene.Register();
        ControlScenes.instance.GoToInfinito();
        Assert.True(RunUntilScene("GameplayInfinito"));
        GameplayScene.PlayAndLoseAllLives(1);
        Assert.True(Ended(game.cvOver));

        // Counts the ads already shown, so that Skip isolates the one the continue button plays.
        int shown = UnityEngine.Advertisements.Advertisement.Shown.Count;
        // m_Button is the end screen's video button; pressing it returns the game to Play and
        // hides the end screen.
        game.m_Button.onClick.Invoke();
        Assert.True(Engine.RunUntil(() => gm.gameState == GameState.Play && !game.cvOver.activeSelf));
        Assert.Equal("rewardedVideo", UnityEngine.Advertisements.Advertisement.Shown.Skip(shown).Single());
        // The continue restores exactly one life, so the next drop ends the run again.
        Assert.Equal(1, game.lives);
        GameplayScene.CountDown();
        GameplayScene.BallOnFloor();
        Assert.Equal(GameState.Over, gm.gameState);
        Assert.True(Ended(game.cvOver));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnArcadeLevelKeepsPlayingPastItsLivesAndIsWonByBeatingTheBossThenSharedOnContinue()
    {
        SignUp("Ana", 10);
        GameplayScene.Register(withBoss: true);
        ControlScenes.instance.GoToLevel("Level1");
        Assert.True(RunUntilScene("GameplayInfinito"));
        Assert.False(gm.isInfinite);
        Assert.Equal("Prehistoria_Dia", game.fondo.material.mainTexture.name);
        GameplayScene.CountDown();
        // Three drops, each followed by a countdown. In a level the state stays Play even when
        // lives reach 0, unlike the infinite run.
        for (int life = 0; life < 3; life++)
        {
            GameplayScene.BallOnFloor();
            GameplayScene.CountDown();
        }
        Assert.Equal((GameState.Play, 0), (gm.gameState, game.lives));

        var boss = GameplayScene.boss;
        boss.trexAnim.EnterState("idle");
        game.ballGO.GetComponent<Rigidbody2D>().velocity = Vector2.up;
        // Three hits. Each time the test waits for the lower hit zone to open while the boss is
        // tired (cansado), hits it, and sees it close; after the third, health is 0 and the boss
        // is dead.
        for (int hit = 0; hit < 3; hit++)
        {
            Assert.True(Engine.RunUntil(() => boss.col2D.enabled));
            Assert.True(boss.trexAnim.GetBool("cansado"));
            boss.SendMessage("OnTriggerEnter2D", game.ballGO.GetComponent<CircleCollider2D>());
            Assert.False(boss.col2D.enabled);
        }
        Assert.True(GamePlayBH.bossIsDead);
        Assert.Equal(0f, BossController.currentBossHealth);
        Assert.True(Ended(game.cvWinner));

        // Logs in first so that ShareFaceBook can show its check mark; the shared link itself is
        // checked only after continue.
        LogInToFacebook("7007");
        game.ShareFaceBook();
        Assert.True(game.checkShareFB.activeSelf);
        game.clickContinueLevel();
        // The last share is the victory URL, and continuing leads on to the Feed scene.
        Assert.Equal(URLs.urlShareVictory, Facebook.Unity.FB.Shared.Last().ToString());
        Assert.True(RunUntilScene("Feed"));
    }

    [Fact]
    public void TheArcadeTutorialGoesThroughItsStepsToVictory()
    {
        GameplayScene.Register();
        ControlScenes.instance.TutoArcade("Tutorial");
        Assert.True(RunUntilScene("GameplayInfinito"));
        Assert.True(Engine.RunUntil(() => gm.gameState == GameState.Tutorial));
        // The tutorial starts at step 0, with tutoItems[0] shown and coins allowed.
        Assert.Equal(0, tutorial.pasoTuto);
        GameplayScene.CountDown();
        var start = game.playerGO.transform.position;
        Assert.True(game.cvTutorial.activeSelf && tutorial.tutoItems[0].activeSelf && tutorial.coinsAvailable);
        // After 1.6 seconds the text background is fully opaque, with alpha 1 to two decimals.
        Engine.Run(1.6f);
        Assert.Equal(1f, tutorial.fondoTexto.GetComponent<UnityEngine.UI.Image>().color.a, 2);

        // Each coin moves the tutorial one step: 0 to 1, then 1 to 2, at which point the ball is
        // active.
        GameplayScene.CatchCoin();
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 1));
        Assert.False(tutorial.tutoItems[0].activeSelf);
        GameplayScene.CatchCoin();
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 2));
        Assert.True(game.ballGO.activeSelf);

        var ball = game.ballGO.GetComponent<CircleCollider2D>();
        // A touch on the weak part leaves the step at 2; only the core touch below moves it to 3,
        // and step 4 then comes without further input.
        game.playerGO.transform.Find("weak").SendMessage("OnTriggerEnter2D", ball);
        Engine.Run(0.2f);
        Assert.Equal(2, tutorial.pasoTuto);
        game.playerGO.transform.Find("core").SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(3, tutorial.pasoTuto);
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 4));
        // HideEnemy's exit is called directly with a null animator, which moves the tutorial from
        // step 4 to step 5.
        new HideEnemy().OnStateExit(null, default, 0);
        Assert.Equal(5, tutorial.pasoTuto);

        Assert.True(Engine.RunUntil(() => game.cvWinner.activeSelf));
        Assert.True(game.btnsWinTutoArcad.activeSelf);
        Assert.Equal("Now you can challenge your friends and take their coins", game.txtYouGainText.text);
        // Winning the arcade tutorial sets alreadyOpened in the user data.
        Assert.True(gm.userData.alreadyOpened);

        // Restart takes the player out of the end screen's pose and plays the level again.
        var player = game.playerGO.transform;
        var body = game.playerGO.GetComponent<Rigidbody2D>();
        game.clickRestart();
        // Restart sets the scale to 2, puts the player back at the position recorded after the
        // first countdown, sets gravity to 2 and clears the constraints.
        Assert.Equal((new Vector3(2, 2, 2), start, 2f, RigidbodyConstraints2D.None), (player.localScale, player.position, body.gravityScale, body.constraints));
        // The shadow is shown again and the final camera is hidden, and the state returns to
        // Tutorial.
        Assert.True(player.Find("shadow").gameObject.activeSelf && !game.finalCamera.gameObject.activeSelf);
        Assert.Equal(GameState.Tutorial, gm.gameState);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkippingTheChallengeTutorialWinsAndOpensTheTutorialBet()
    {
        GameplayScene.Register();
        ControlScenes.instance.TutoChallenge("Tutorial");
        Assert.True(RunUntilScene("GameplayInfinito"));
        GameplayScene.CountDown();
        // SaltaTutorial jumps straight to step 5 and turns coins off.
        tutorial.SaltaTutorial();
        Assert.Equal((5, false), (tutorial.pasoTuto, tutorial.coinsAvailable));
        Assert.True(Engine.RunUntil(() => game.cvWinner.activeSelf));
        Assert.True(game.btnsWintutoChall.activeSelf);
        Assert.Equal("You gained 1 coins for completing the tutorial, now you can challenge the world", game.txtYouGainText.text);
        // The reward is 1 coin, which appears as a single viewCoins entry.
        Assert.Equal(1, gm.userData.coinsAcumulated);
        Assert.Equal(1, gm.userData.viewCoins.Single().coins);

        // Continue opens the bet panel. A bet of 1 typed into its input goes through
        // GoToChallenge, which records {1} as the item list and 1 as the tutorial bet, and then
        // the scene opens a second time as a challenge.
        game.clickContinueLevel();
        Assert.True(game.cvApuesta.activeSelf);
        var bet = game.cvApuesta.GetComponent<AjusteaPuesta>();
        bet.inputText.text = "1";
        bet.GoToChallenge("Challenge");
        Assert.Equal(new[] { 1 }, gm.itemsDistOrPu);
        Assert.Equal(1, gm.tutoChallengeBet);
        Assert.True(RunUntilSceneOpened("GameplayInfinito", 2) && gm.isChallenge);
        Assert.Equal("Challenge", game.fondo.material.mainTexture.name);
    }

    /// <summary>Puts one touch on the screen for a frame.</summary>
    static void Touch(TouchPhase phase, float x)
    {
        // Each call is a single touch event: the touch is set, one frame runs, and the list is
        // cleared.
        Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, 500) } };
        Engine.Frame();
        Input.touches = new Touch[0];
    }

    [Fact]
    public void PowerUpsDistractorsEnemiesAndMovesDoWhatTheirCodeSays()
    {
        GameplayScene.Register();
        // Starts a challenge with item 14 (the VidaExtra prefab); it shows as currentPUD
        // "14(Clone)" and raises lives to 4.
        gm.GoToChallenge("Challenge", new System.Collections.Generic.List<int>(), new System.Collections.Generic.List<int> { 14 }, 0);
        Assert.True(RunUntilScene("GameplayInfinito"));
        GameplayScene.CountDown();
        Assert.True(Engine.RunUntil(() => game.lives == 4));
        Assert.Equal("14(Clone)", game.currentPUD.name);

        var player = game.playerGO.transform;
        // A touch at x 540 dragged to 600 moves the player right, to a positive x.
        Touch(TouchPhase.Began, 540);
        Touch(TouchPhase.Moved, 600);
        float right = player.position.x;
        Assert.True(right > 0);
        var items = game.ItemBH.GetComponent<ItemsBH>().items.ToDictionary(i => int.Parse(i.name));
        // Item 1 (InvertedControls) sets PlayerMove.direction to -1, so the same drag now moves
        // the player left of where it stood.
        Object.Instantiate(items[1]);
        Engine.Frame();
        Assert.Equal(-1, PlayerMove.direction);
        Touch(TouchPhase.Began, 540);
        Touch(TouchPhase.Moved, 600);
        Assert.True(player.position.x < right);
        // Keeps the normal scale for comparison; the slow item sets it to half of this.
        float speed = PlayerMove.scaleScreenWorld;
        Object.Instantiate(items[2]);
        Object.Instantiate(items[3]);
        Object.Instantiate(items[12]);
        var shield = Object.Instantiate(items[11]);
        // Two frames let the four items act: half speed, hidden body and head meshes, and ball
        // drag 2 with gravity 0.3.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(speed * 0.5f, PlayerMove.scaleScreenWorld);
        Assert.False(player.Find("bodyMesh").gameObject.activeSelf || player.Find("headMesh").gameObject.activeSelf);
        Assert.Equal((2f, 0.3f), (game.ballGO.GetComponent<Rigidbody2D>().drag, game.ballGO.GetComponent<Rigidbody2D>().gravityScale));
        Engine.Run(1);
        // After 1 of its 4 seconds the shield's timer bar is between 0.6 and 0.9 full.
        Assert.InRange(shield.transform.Find("time").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.6f, 0.9f);
        // While the shield (Inmunidad) lasts, a dropped ball costs no life, so lives stay at 4.
        GameplayScene.BallOnFloor();
        Assert.Equal((GameState.Play, 4), (gm.gameState, game.lives));

        // Another 3.5 seconds passes all 4-second limits: direction, speed, meshes and ball
        // gravity return to normal, and the shield object is destroyed.
        Engine.Run(3.5f);
        Assert.Equal((1, speed), (PlayerMove.direction, PlayerMove.scaleScreenWorld));
        Assert.True(player.Find("bodyMesh").gameObject.activeSelf && player.Find("headMesh").gameObject.activeSelf);
        Assert.Equal(game.levelSettings.usrGravityScale, game.ballGO.GetComponent<Rigidbody2D>().gravityScale);
        Assert.False(shield);
        // Without the shield, the next drop costs a life: 4 to 3.
        GameplayScene.BallOnFloor();
        Assert.Equal(3, game.lives);
        GameplayScene.CountDown();

        // An enemy is spawned by hand from the world's first prefab; after one frame its body is
        // moving and sits at |x| 4, one of the spawn points.
        var enemy = Object.Instantiate(game.mundos[0].enemies[0]);
        var body = enemy.GetComponentInChildren<EnemyBH>();
        var controller = enemy.GetComponentInChildren<EnemyController>();
        Engine.Frame();
        Assert.True(body.speed > 0);
        Assert.Equal(4, System.Math.Abs(body.transform.position.x));
        var ball = game.ballGO.GetComponent<CircleCollider2D>();
        // With a soft shot, hitting the enemy sends the ball up at 4.
        game.isHardShot = false;
        body.SendMessage("OnCollisionEnter2D", new Collision2D(ball));
        Assert.Equal(4f, game.ballGO.GetComponent<Rigidbody2D>().velocity.y);
        // With destroyEnemie set and a hard shot, the next hit removes the whole enemy root.
        controller.destroyEnemie = true;
        game.isHardShot = true;
        body.SendMessage("OnCollisionEnter2D", new Collision2D(ball));
        Engine.Frame();
        Assert.False(enemy);

        var killer = new GameObject("killer", typeof(BoxCollider2D)) { tag = "Killer" };
        // A collider tagged Killer touching the player costs a life: 3 to 2.
        game.playerGO.SendMessage("OnCollisionEnter2D", new Collision2D(killer.GetComponent<BoxCollider2D>()));
        Assert.Equal(2, game.lives);
        GameplayScene.CountDown();

        // A second header with no new touch sends the ball by its own, wider offset.
        var weak = player.Find("weak");
        var ballBody = game.ballGO.GetComponent<Rigidbody2D>();
        game.ballGO.transform.position = weak.position + new Vector3(0.25f, 0, 0);
        weak.SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(2f, ballBody.velocity.x, 3);
        Engine.Run(0.2f);
        game.ballGO.transform.position = weak.position + new Vector3(0.5f, 0, 0);
        weak.SendMessage("OnTriggerEnter2D", ball);
        // Offsets of 0.25 and 0.5 to the weak part's right give x velocities of 2 and 4, eight
        // times the offset in both headers.
        Assert.Equal(4f, ballBody.velocity.x, 3);

        // Of two plants, the one far from the player leaves the near one's flag.
        PlayerMove.flagIsNearEnemyRight = PlayerMove.flagIsNearEnemyLeft = false;
        // The flags were cleared just before, so the flag asserted below can only have been set by
        // these plants within 0.2 seconds.
        new GameObject("plantNear").AddComponent<TriggerPlant>().transform.position = player.position - new Vector3(1, 0, 0);
        new GameObject("plantFar").AddComponent<TriggerPlant>().transform.position = player.position + new Vector3(10, 0, 0);
        Engine.Run(0.2f);
        Assert.True(PlayerMove.flagIsNearEnemyRight);

        // A second slow and a second velocity item taken while the first ones last keep their
        // effect to their own end, then leave speed, drag and gravity as they were. They start
        // right after a difficulty step, so that no step comes in between.
        int step = game.levelSettings.nMassiveAttack;
        // A change in nMassiveAttack marks a difficulty step, so waiting for one lets the items
        // start just after it.
        Assert.True(Engine.RunUntil(() => game.levelSettings.nMassiveAttack != step));
        var before = (PlayerMove.scaleScreenWorld, game.levelSettings.linearDragBall, game.levelSettings.usrGravityScale);
        Object.Instantiate(items[2]);
        Object.Instantiate(items[12]);
        // The second pair starts 1 second into the first.
        Engine.Run(1);
        Object.Instantiate(items[2]);
        Object.Instantiate(items[12]);
        Engine.Run(3.5f);
        // 3.5 seconds later the first pair's 4 seconds are over but the second pair's are not:
        // speed is a quarter of before (0.5 × 0.5) and ball drag is still 2.
        Assert.Equal((before.Item1 * 0.25f, 2f), (PlayerMove.scaleScreenWorld, game.ballGO.GetComponent<Rigidbody2D>().drag));
        Engine.Run(1.5f);
        // 1.5 more seconds end the second pair, and speed, drag and gravity match the values saved
        // before the items.
        Assert.Equal(before, (PlayerMove.scaleScreenWorld, game.levelSettings.linearDragBall, game.levelSettings.usrGravityScale));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnInfiniteBossEntersIsBeatenAndTheVortexLeadsToTheNextWorld()
    {
        GameplayScene.Register(withBoss: true);
        ControlScenes.instance.GoToInfinito();
        Assert.True(RunUntilScene("GameplayInfinito"));
        GameplayScene.CountDown();

        var rex = new GameObject("Rex", typeof(Animator)) { tag = "Boss" };
        // A roar time of 0.5; assigning Rex as BossController's boss sets bossToInstantiate.
        rex.AddComponent<Rex3d>().timeRugido = 0.5f;
        BossController.instance.boss = rex;
        Assert.True(GamePlayBH.bossToInstantiate);
        var entrance = rex.GetComponent<Animator>();
        // Once the entrance animator's enter flag is set, the test plays the enter state for 0.6
        // seconds, longer than timeRugido, and then idle; afterwards the intro flag is set and
        // health is full at 1.
        Assert.True(Engine.RunUntil(() => entrance.GetBool("enter")));
        entrance.AddBehaviour(new enterBoss(), "enter");
        entrance.EnterState("enter");
        entrance.UpdateState(0.6f);
        entrance.EnterState("idle");
        Assert.True(GamePlayBH.bossIntro);
        Assert.Equal(1f, BossController.currentBossHealth);

        var boss = GameplayScene.boss;
        // Attaching the dead-state behaviour lets the later UpdateState in "dead" run it.
        boss.trexAnim.AddBehaviour(new MuereBossTransition(), "dead");
        boss.trexAnim.EnterState("idle");
        game.ballGO.GetComponent<Rigidbody2D>().velocity = Vector2.up;
        // The first two hits are as in the arcade level; the last one kills.
        BossController.currentBossHealth = 0.32f;
        Assert.True(Engine.RunUntil(() => boss.col2D.enabled));
        boss.SendMessage("OnTriggerEnter2D", game.ballGO.GetComponent<CircleCollider2D>());
        Assert.True(GamePlayBH.bossIsDead);
        Assert.Equal(GameState.Play, gm.gameState);

        boss.trexAnim.EnterState("dead");
        // 0.8 seconds in the dead state start the transition, with the vortex showing.
        boss.trexAnim.UpdateState(0.8f);
        Assert.True(game.inTransition && game.vortex.gameObject.activeSelf);
        Engine.Run(2.5f);
        // 2.5 seconds into the transition the counters read world 0, repetition 1 and a coin
        // multiplier of 2.
        Assert.Equal((0, 1, 2), (game.nWorldInfinito, game.repeticion, game.multiplicadorCoinsInfinite));
        // Two more seconds end the transition: the vortex is hidden, and the ball and the play
        // canvas are active again.
        Engine.Run(2);
        Assert.False(game.inTransition || game.vortex.gameObject.activeSelf);
        Assert.True(game.ballGO.activeSelf && game.cvPlay.activeSelf);
    }
}
