/*
 * Builds the GameplayInfinito scene for the gameplay tests and plays the events the tests need.
 * Register hands SceneManager a builder that creates the camera, tutorial, player with its
 * colliders, ball prefab, floor, walls, enemies and items, then the GamePlayBH with its lists and
 * level settings, and, when asked, the boss parts. The builder stores the objects tests must reach
 * in the public static fields game, floor, tutorial, head and boss. The other public methods act
 * on those fields: a coin touched by the head, the floor touched by the ball, and the countdown
 * animator entering and leaving its state. Register must have run and the scene must be loaded
 * before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// What the gameplay scene holds: the camera, the player, the ball prefab, the arrow, the floor, the
/// countdown, the backgrounds and worlds with blank art, the canvases and the tutorial. Physics and
/// the countdown animation are not simulated: the test delivers them.
/// </summary>
static class GameplayScene
{
    /// <summary>
    /// Reassigned whenever the builder runs, so these fields always point at the latest build's
    /// objects.
    /// </summary>
    public static GamePlayBH game;
    public static GameObject floor;

    /// <summary>
    /// A 1×1 texture used only for its name, which tests compare with the background's main
    /// texture, for example "Prehistoria_Dia".
    /// </summary>
    static Texture Art(string name) => new Texture2D(1, 1) { name = name };

    public static TutorialManager tutorial;
    public static Collider2D head;
    public static TrexTriggerDown boss;

    /// <summary>An object with a particle system in its child, as the hit and coin effects are.</summary>
    static GameObject Effect(string name)
    {
        var g = new GameObject(name);
        // The particle system is on a child, not on the root, so a caller that needs it takes
        // GetChild(0), as Boss does for particlesGolpe.
        TestScene.Child(g.transform, "particles").AddComponent<ParticleSystem>();
        return g;
    }

    static GameObject Wall(string name, string tag, float x)
    {
        var g = new GameObject(name) { tag = tag };
        // Only x is set, so walls at -3 and 3 enclose a span of 6 units centred on the origin.
        g.transform.position = new Vector3(x, 0, 0);
        return g;
    }

    /// <summary>An enemy as a world lists it: the spawner with its two spawn points, and the enemy beside it.</summary>
    static GameObject Enemy(int i)
    {
        // Made a prefab so the world's enemy list holds templates; the copies that come into play
        // are clones named like "enemy0(Clone)".
        var root = Engine.Prefab(new GameObject("enemy" + i) { tag = "EnemieObject" });
        var spawn = TestScene.Child(root.transform, "spawn");
        // Spawn points sit 4 units either side of the origin; a test expects a freshly spawned
        // enemy body at |x| = 4.
        TestScene.Child(spawn.transform, "left").transform.position = new Vector3(-4, 0, 0);
        TestScene.Child(spawn.transform, "right").transform.position = new Vector3(4, 0, 0);
        var body = TestScene.Child(root.transform, "body");
        body.AddComponent<Rigidbody2D>();
        var enemy = body.AddComponent<EnemyBH>();
        enemy.myAnimator = body.AddComponent<Animator>();
        // The links run both ways: the controller holds the body and its EnemyBH, and the EnemyBH
        // holds the controller back through spawn.
        var controller = spawn.AddComponent<EnemyController>();
        controller.enemy = body;
        controller.enemyBH = enemy;
        enemy.spawn = controller;
        return root;
    }

    /// <summary>The boss's lower hit zone and the boss controller that holds its sounds.</summary>
    static void Boss()
    {
        Wall("wallLeft", "Untagged", -3);
        Wall("wallRight", "Untagged", 3);
        new GameObject("UI") { tag = "UI" };
        new GameObject("mouth") { tag = "BossSpawner" };
        var controller = new GameObject("SpawnBoss").AddComponent<BossController>();
        // Seven sound ids, "boss0" to "boss6".
        controller.idAudioBoss = Enumerable.Range(0, 7).Select(i => "boss" + i).ToArray();
        TestScene.Fill(controller);
        // The collider is created with the object, so it already exists when TrexTriggerDown is
        // attached; tests reach the boss through this field.
        boss = new GameObject("triggerDown", typeof(CircleCollider2D)).AddComponent<TrexTriggerDown>();
        // particlesGolpe gets the child that carries the particle system, not the effect's root.
        boss.particlesGolpe = Effect("golpe").transform.GetChild(0).gameObject;
        TestScene.Fill(boss);
    }

    /// <summary>A power-up or distractor prefab named by its id, with the timer bar it empties.</summary>
    static GameObject Item<T>(int id, string tag, System.Action<T> set) where T : Component
    {
        // The prefab's name is its id, so tests can recover the id with int.Parse(name) when they
        // build their item dictionary.
        var g = Engine.Prefab(new GameObject(id.ToString()) { tag = tag });
        var time = TestScene.Child(g.transform, "time");
        time.AddComponent<UnityEngine.UI.Image>();
        time.AddComponent<timeItem>();
        var item = g.AddComponent<T>();
        // Only types with a public field named time get the timer child; for other types GetField
        // returns null and ?. skips the assignment.
        typeof(T).GetField("time")?.SetValue(item, time);
        set(item);
        return g;
    }

    /// <summary>
    /// Seven items. Each lasts 4 seconds; the slow item's velocity is 0.5 and the ball item's drag
    /// and gravity are 2 and 0.3, which GameplayTests checks on the player and the ball.
    /// </summary>
    static GameObject[] Items() => new[]
    {
        Item<InvertedControls>(1, "Untagged", i => i.timeWait = 4),
        Item<SlowPlayer>(2, "PlayerSlow", i => { i.waitingTime = 4; i.velocity = 0.5f; }),
        Item<Invisible>(3, "Invisible", i => i.waitingTime = 4),
        Item<Tomatoes>(4, "Untagged", i => i.timeWait = 4),
        Item<Inmunidad>(11, "Inmunidad", i => i.timeLife = 4),
        Item<VelocityBall>(12, "Untagged", i => { i.timeLife = 4; i.linearDrag = 2; i.gravity = 0.3f; }),
        Item<VidaExtra>(14, "Untagged", i => i.timeLife = 4),
    };

    /// <summary>
    /// withBoss only adds the boss objects at the end of the same builder; the builder is
    /// registered under the scene name the tests wait for with RunUntilScene.
    /// </summary>
    public static void Register(bool withBoss = false) => SceneManager.Register("GameplayInfinito", () =>
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
        // Six indicators, six items and six texts; tests check that tutoItems[0] is shown at step
        // 0 and hidden at step 1.
        tutorial.indicators = Enumerable.Range(0, 6).Select(i => new GameObject("indicator" + i, typeof(UnityEngine.UI.Image))).ToArray();
        tutorial.tutoItems = Enumerable.Range(0, 6).Select(i => new GameObject("item" + i)).ToArray();
        tutorial.tutoTexts = Enumerable.Range(0, 6).Select(i => new GameObject("text" + i, typeof(UnityEngine.UI.Text))).ToArray();
        tutorial.fondoTexto = new GameObject("fondoTexto", typeof(UnityEngine.UI.Image));
        var player = new GameObject("Player") { tag = "MainPlayer" };
        player.AddComponent<Rigidbody2D>();
        TestScene.Child(player.transform, "shadow");
        TestScene.Fill(player.AddComponent<PlayerMove>());
        var dust = Effect("Dust_Enemy");
        // core and weak each get a collider and an ExpandColliders that share one dust effect;
        // tests find these parts by name and send them OnTriggerEnter2D.
        foreach (var name in new[] { "core", "weak" })
        {
            var part = TestScene.Child(player.transform, name);
            part.AddComponent<CircleCollider2D>();
            part.AddComponent<ExpandColliders>().goHitBounce = dust;
        }
        TestScene.Child(player.transform, "bodyMesh").tag = "bodyMesh";
        TestScene.Child(player.transform, "headMesh").tag = "headMesh";
        // head is the collider CatchCoin passes in its Collision2D, so a coin sees the player's
        // head as the thing that hit it.
        head = TestScene.Child(player.transform, "head").AddComponent<CircleCollider2D>();
        head.tag = "HeadPlayer";
        Effect("Coin_Bling");
        new GameObject("arrowBall", typeof(SpriteRenderer)).AddComponent<ArrowFollow>();
        // The ball is registered as a prefab; the ball in play is its clone, named "Ball(Clone)".
        var ball = Engine.Prefab(new GameObject("Ball", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D)) { tag = "Ball" });
        TestScene.Child(ball.transform, "trail").AddComponent<ParticleSystem>();
        floor = new GameObject("floor");
        floor.AddComponent<FloorScript>();

        game = new GameObject("GamePlay").AddComponent<GamePlayBH>();
        // Three named backgrounds; tests expect "Challenge" in a challenge and "Prehistoria_Dia"
        // in the infinite run and the arcade level.
        game.fondos = new[] { "Challenge", "Tutorial", "Prehistoria_Dia" }.Select(n => new Fondos { nombre = n, sprite = Art(n) }).ToList();
        game.objetos = new List<Objetos> { new Objetos { nombre = "Ball", objeto = ball } };
        // One world with three enemy prefabs and no static objects or distractors.
        game.mundos = new List<Mundos> { new Mundos { fondos = new[] { Art("Prehistoria_Dia") }, ball = ball, steticObjects = new GameObject[0], enemies = Enumerable.Range(0, 3).Select(Enemy).ToArray(), distractors = new GameObject[0] } };
        game.playerGO = player;
        game.body = TestScene.Child(player.transform, "body");
        game.body.AddComponent<Animator>();
        TestScene.Child(game.body.transform, "mesh").AddComponent<MeshRenderer>();
        game.counterStartGameGO = new GameObject("counter", typeof(Animator));
        // The countdown behaviour is attached by hand so CountDown can fetch it with GetBehaviour
        // and call its state methods.
        game.counterStartGameGO.GetComponent<Animator>().AddBehaviour(new counterHerlper());
        game.coin = Engine.Prefab(new GameObject("coin", typeof(CircleCollider2D)));
        game.coin.AddComponent<CoinBH>();
        game.leftWall = Wall("leftWall", "LeftWall", -3).transform;
        game.rightWall = Wall("rightWall", "RightWall", 3).transform;
        game.ItemBH = new GameObject("ItemBH");
        game.ItemBH.AddComponent<ItemsBH>().items = Items();
        game.cvApuesta = TestScene.BetPanel(game.transform);
        game.containerOnline = TestScene.BetContainer(game.transform, "containerOnline");
        TestScene.Fill(game);
        foreach (var panel in new[] { game.winChallenge, game.waitChallenge, game.loseChallenge, game.buttonsRematch }) panel.SetActive(false);
        // The values tests depend on: usrGravityScale 0.6 is the ball gravity expected after the
        // velocity item ends, and tests watch nMassiveAttack for a change to find a difficulty
        // step.
        game.levelSettings = new GameSettings.Level { speedItemUp = 0.5f, speedItemDown = 0.5f, ballHeadForce = 15.3f, frequencyCoins = 15, linearDragBall = 0.4f, usrGravityScale = 0.6f,
            usrSpeed = 1.5f, frequencyUpdateSettings = 20, frequencyFirstUpdateEnemies = 10, frequencyUpdateEnemies = 30, tiredBossTime = 5, durationDirty = 2, nMassiveAttack = 5 };
        if (withBoss) Boss();
    });

    /// <summary>The player's head touches the first coin in play.</summary>
    public static void CatchCoin()
    {
        // Waits for a coin to exist; if RunUntil gives up first, the assert fails the test.
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CoinBH>() != null));
        // Only the first coin found is hit.
        Object.FindObjectOfType<CoinBH>().SendMessage("OnCollisionEnter2D", new Collision2D(head));
    }

    /// <summary>Waits for the countdown, then plays it to its end as the counter's animator would.</summary>
    public static void CountDown()
    {
        // A pending countdown shows up as time frozen (timeScale 0) in the Play or Tutorial state,
        // so this must be called after every lost life, not only at the start.
        Assert.True(Engine.RunUntil(() => Time.timeScale == 0 && (GameManager.Instance.gameState == GameState.Play || GameManager.Instance.gameState == GameState.Tutorial)));
        var animator = game.counterStartGameGO.GetComponent<Animator>();
        var counter = animator.GetBehaviour<counterHerlper>();
        // Enter, then exit straight away, with a default state info and layer 0, which finishes
        // the countdown within the same call.
        counter.OnStateEnter(animator, default, 0);
        counter.OnStateExit(animator, default, 0);
    }

    /// <summary>The ball lands on the floor.</summary>
    public static void BallOnFloor() => floor.SendMessage("OnCollisionStay2D", new Collision2D(game.ballGO.GetComponent<CircleCollider2D>()));

    /// <summary>Plays for the given seconds, then drops the ball until the last life is gone.</summary>
    public static void PlayAndLoseAllLives(float seconds)
    {
        CountDown();
        Engine.Run(seconds);
        BallOnFloor();
        // life takes the values 1 and 2, so counting the first drop three balls land in all,
        // taking a run that starts with 3 lives through 2 and 1 to 0.
        for (int life = 1; life < 3; life++)
        {
            CountDown();
            BallOnFloor();
        }
    }
}
