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
    public static GamePlayBH game;
    public static GameObject floor;
    static readonly counterHerlper counter = new counterHerlper();

    static Texture Art(string name) => new Texture2D(1, 1) { name = name };

    public static void Register() => SceneManager.Register("GameplayInfinito", () =>
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        TestScene.Fill(new GameObject("Tutorial").AddComponent<TutorialManager>());
        var player = new GameObject("Player") { tag = "MainPlayer" };
        player.AddComponent<Rigidbody2D>();
        TestScene.Child(player.transform, "shadow");
        TestScene.Fill(player.AddComponent<PlayerMove>());
        new GameObject("arrowBall", typeof(SpriteRenderer)).AddComponent<ArrowFollow>();
        var ball = Engine.Prefab(new GameObject("Ball", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D)) { tag = "Ball" });
        TestScene.Child(ball.transform, "trail").AddComponent<ParticleSystem>();
        floor = new GameObject("floor");
        floor.AddComponent<FloorScript>();

        game = new GameObject("GamePlay").AddComponent<GamePlayBH>();
        game.fondos = new[] { "Challenge", "Tutorial", "Prehistoria_Dia" }.Select(n => new Fondos { nombre = n, sprite = Art(n) }).ToList();
        game.objetos = new List<Objetos> { new Objetos { nombre = "Ball", objeto = ball } };
        game.mundos = new List<Mundos> { new Mundos { fondos = new[] { Art("Prehistoria_Dia") }, ball = ball, steticObjects = new GameObject[0], enemies = new GameObject[0], distractors = new GameObject[0] } };
        game.playerGO = player;
        game.counterStartGameGO = new GameObject("counter", typeof(Animator));
        game.coin = Engine.Prefab(new GameObject("coin"));
        game.cvApuesta = TestScene.BetPanel(game.transform);
        game.containerOnline = TestScene.BetContainer(game.transform, "containerOnline");
        TestScene.Fill(game);
        game.levelSettings.frequencyUpdateSettings = 20;
    });

    /// <summary>Waits for the countdown, then plays it to its end as the counter's animator would.</summary>
    public static void CountDown()
    {
        Assert.True(Engine.RunUntil(() => Time.timeScale == 0 && (GameManager.Instance.gameState == GameState.Play || GameManager.Instance.gameState == GameState.Tutorial)));
        var animator = game.counterStartGameGO.GetComponent<Animator>();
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
        for (int life = 1; life < 3; life++)
        {
            CountDown();
            BallOnFloor();
        }
    }
}
