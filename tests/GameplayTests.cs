using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : ListTests
{
    static GamePlayBH game => GameplayScene.game;
    static TutorialManager tutorial => GameplayScene.tutorial;

    bool Ended(GameObject screen) => Engine.RunUntil(() => screen.activeSelf) && Engine.RunUntil(() => gm.userData.viewCoins.Count == 0);

    [Fact]
    public void InfiniteRunsAreLostToTheLastLifeAndStoreCoinsAndTheBestTime()
    {
        int ana = SignUp("Ana", 10);
        GameplayScene.Register();
        ControlScenes.instance.GoToInfinito();
        Assert.True(RunUntilScene("GameplayInfinito"));
        Assert.Equal("Prehistoria_Dia", game.fondo.material.mainTexture.name);
        Assert.Equal("Ball(Clone)", game.ballGO.name);

        GameplayScene.CountDown();
        Assert.Equal(3, game.lives);
        Assert.True(game.iconLives[0].enabled);
        Engine.Run(11);
        var enemy = GameObject.FindGameObjectWithTag("EnemieObject");
        Assert.Equal("enemy0(Clone)", enemy.name);
        Assert.True(enemy.GetComponentInChildren<EnemyBH>().speed > 0);
        GameplayScene.CatchCoin();
        Assert.Equal(1, GamePlayBH.coinValue);
        Assert.True(game.coinsIcon[0].activeSelf && game.coinsIcon[3].activeSelf);

        GameplayScene.BallOnFloor();
        Assert.Equal(GameState.Play, gm.gameState);
        Assert.Equal(2, game.lives);
        Assert.True(game.iconLives[1].enabled && !game.iconLives[0].enabled);
        GameplayScene.CountDown();
        GameplayScene.BallOnFloor();
        GameplayScene.CountDown();
        GameplayScene.BallOnFloor();
        Assert.Equal(GameState.Over, gm.gameState);
        Assert.True(Ended(game.cvOver));
        Assert.Equal("You get 1 coins on arcade mode", game.txtYouLoseText.text);
        Assert.Equal((11, 11), (gm.userData.coinsAcumulated, server.Players[0].balance));
        Assert.True(Engine.RunUntil(() => server.Campaigns.Count == 1 && gm.userData.idCampaign == server.Campaigns[0].id));
        int best = gm.userData.maxTime;
        Assert.Equal(best, server.Campaigns[0].endurance);

        game.clickRestart();
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.Loaded.Count(s => s == "GameplayInfinito") == 2) && RunUntilScene("GameplayInfinito"));
        GameplayScene.PlayAndLoseAllLives(45);
        Assert.True(Ended(game.cvOver));
        Assert.True(Engine.RunUntil(() => server.Campaigns[0].endurance > best));
        Assert.Single(server.Campaigns);
        Assert.Equal(ana, server.Campaigns[0].player);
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
        for (int life = 0; life < 3; life++)
        {
            GameplayScene.BallOnFloor();
            GameplayScene.CountDown();
        }
        Assert.Equal((GameState.Play, 0), (gm.gameState, game.lives));

        var boss = GameplayScene.boss;
        boss.trexAnim.EnterState("idle");
        game.ballGO.GetComponent<Rigidbody2D>().velocity = Vector2.up;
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

        Facebook.Unity.FB.Profile = new Facebook.Unity.FacebookProfile { Id = "7007" };
        Facebook.Unity.FB.LogInWithReadPermissions();
        game.ShareFaceBook();
        Assert.True(game.checkShareFB.activeSelf);
        game.clickContinueLevel();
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
        Assert.Equal(0, tutorial.pasoTuto);
        GameplayScene.CountDown();
        Assert.True(game.cvTutorial.activeSelf && tutorial.tutoItems[0].activeSelf && tutorial.coinsAvailable);
        Engine.Run(1.6f);
        Assert.Equal(1f, tutorial.fondoTexto.GetComponent<UnityEngine.UI.Image>().color.a, 2);

        GameplayScene.CatchCoin();
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 1));
        Assert.False(tutorial.tutoItems[0].activeSelf);
        GameplayScene.CatchCoin();
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 2));
        Assert.True(game.ballGO.activeSelf);

        var ball = game.ballGO.GetComponent<CircleCollider2D>();
        game.playerGO.transform.Find("weak").SendMessage("OnTriggerEnter2D", ball);
        Engine.Run(0.2f);
        Assert.Equal(2, tutorial.pasoTuto);
        game.playerGO.transform.Find("core").SendMessage("OnTriggerEnter2D", ball);
        Assert.Equal(3, tutorial.pasoTuto);
        Assert.True(Engine.RunUntil(() => tutorial.pasoTuto == 4));
        new HideEnemy().OnStateExit(null, default, 0);
        Assert.Equal(5, tutorial.pasoTuto);

        Assert.True(Engine.RunUntil(() => game.cvWinner.activeSelf));
        Assert.True(game.btnsWinTutoArcad.activeSelf);
        Assert.Equal("Now you can challenge your friends and take their coins", game.txtYouGainText.text);
        Assert.True(gm.userData.alreadyOpened);
    }

    [Fact]
    public void SkippingTheChallengeTutorialWinsAndOpensTheTutorialBet()
    {
        GameplayScene.Register();
        ControlScenes.instance.TutoChallenge("Tutorial");
        Assert.True(RunUntilScene("GameplayInfinito"));
        GameplayScene.CountDown();
        tutorial.SaltaTutorial();
        Assert.Equal((5, false), (tutorial.pasoTuto, tutorial.coinsAvailable));
        Assert.True(Engine.RunUntil(() => game.cvWinner.activeSelf));
        Assert.True(game.btnsWintutoChall.activeSelf);
        Assert.Equal("You gained 1 coins for completing the tutorial, now you can challenge the world", game.txtYouGainText.text);
        Assert.Equal(1, gm.userData.coinsAcumulated);
        Assert.Equal(1, gm.userData.viewCoins.Single().coins);

        game.clickContinueLevel();
        Assert.True(game.cvApuesta.activeSelf);
        var bet = game.cvApuesta.GetComponent<AjusteaPuesta>();
        bet.inputText.text = "1";
        bet.GoToChallenge("Challenge");
        Assert.Equal(new[] { 1 }, gm.itemsDistOrPu);
        Assert.Equal(1, gm.tutoChallengeBet);
        Assert.True(Engine.RunUntil(() => UnityEngine.SceneManagement.SceneManager.Loaded.Count(s => s == "GameplayInfinito") == 2) && RunUntilScene("GameplayInfinito") && gm.isChallenge);
        Assert.Equal("Challenge", game.fondo.material.mainTexture.name);
    }
}
