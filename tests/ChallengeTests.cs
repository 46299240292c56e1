/*
 * Plays challenges between two accounts made with SignUp, switching sides by leaving the end
 * screen for the feed and logging the other player in. Bets are set through AjusteaPuesta, where
 * the input text and the slider follow each other and the bet is capped at the lower of the two
 * balances. Each round runs through the gameplay scene until the last life is lost. The test then
 * checks the winner or loser screen and the balances on the server and in gm.userData. Balance
 * numbers carry over from one step to the next, so changing an early bet shifts every later
 * assertion.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests : ListTests
{
    static GamePlayBH game => GameplayScene.game;

    public ChallengeTests()
    {
        // Both the gameplay and the feed scenes must be registered before any test loads them.
        GameplayScene.Register();
        FeedTests.RegisterFeedScene();
    }

    /// <summary>Continues from the end screen, then logs a player in again through the game and marks the tutorial as done, as its end does.</summary>
    void LogIn(string name)
    {
        game.clickContinueLevel();
        // The feed's requests are waited out before the next log-in starts.
        Assert.True(RunUntilScene("Feed") && RunUntilAnswered());
        Cloud.instance.LogIn(name + "@mail.test", "pw");
        Assert.True(RunUntilScene("Challenge"));
        gm.userData.alreadyOpened = true;
    }

    /// <summary>Plays the opened challenge for the given seconds, loses the last life and waits for the end screen.</summary>
    GameObject Play(float seconds)
    {
        Assert.True(RunUntilScene("GameplayInfinito"));
        // The loaded scenario must be Challenge, so the round is played as a challenge and not as
        // an ordinary game.
        Assert.Equal("Challenge", ScreenManager.instance.ScenarioACargar.Attribute("Nombre").Value);
        GameplayScene.PlayAndLoseAllLives(seconds);
        Assert.True(Engine.RunUntil(() => game.cvWinner.activeSelf || game.cvOver.activeSelf));
        // The end of a round reports coins; waiting for viewCoins to empty makes the balances read
        // afterwards final.
        Assert.True(Engine.RunUntil(() => gm.userData.viewCoins.Count == 0));
        return game.cvWinner.activeSelf ? game.cvWinner : game.cvOver;
    }

    [Fact]
    public void TwoPlayersChallengeEachOtherAndEachSideSeesTheServersResult()
    {
        int ana = SignUp("Ana", 30);
        int bo = SignUp("Bo", 50);
        gm.userData.alreadyOpened = true;

        // Bo picks Ana in the ranking and bets 10 in a secret challenge with a power-up.
        var ranking = RankingTests.Build();
        Assert.True(Engine.RunUntil(() => TestScene.Content(ranking.svWorld).childCount == 2));
        TestScene.Content(ranking.svWorld).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).Single(r => r.user_id == ana).ChallengeRanking();
        var bet = AjusteaPuesta.instance;
        // Bo has 50 and Ana 30, so the bet starts at the lower balance, 30, with the slider full.
        Assert.Equal("30", bet.inputText.text);
        Assert.Equal(1, bet.sliderBet.value);
        // Half the slider of 30 gives 15.
        bet.sliderBet.value = 0.5f;
        bet.SliderChanged();
        Assert.Equal("15", bet.inputText.text);
        // A typed amount over the cap is set back to 30 on the next frame.
        bet.inputText.text = "999";
        Engine.Frame();
        Assert.Equal("30", bet.inputText.text);
        bet.inputText.text = "10";
        bet.CampoChanged();
        // Typing 10 moves the slider to 10/30, about 0.333.
        Assert.Equal(10f / 30, bet.sliderBet.value, 3);
        var world = ranking.containerWorld.GetComponent<AjusteMundial>();
        var powerUp = TestScene.Child(world.transform, "12");
        // With its check image disabled, power-up 12 is picked by SetPowerUps, and the server
        // later records it as the only power-up.
        TestScene.Child(powerUp.transform, "check").AddComponent<Image>().enabled = false;
        world.SetPowerUps(powerUp);
        world.SecretChallenge();
        Assert.Single(bet.challenge.distractores);
        bet.ButtonChallenge("Mundial");
        Assert.True(Engine.RunUntil(() => server.Challenges.Count == 1));
        var first = server.Challenges[0];
        Assert.Equal((bo, ana, 10, true), (first.challenger, first.challenged, first.bet, first.secret));
        Assert.Equal(new[] { 12 }, first.powerUps);

        // Bo's round ends on the winner screen with the wait-for-answer panel shown. His 50 coins
        // stay untouched until Ana answers.
        Assert.True(Play(3).activeSelf && game.waitChallenge.activeSelf);
        Assert.Equal("10", game.txtCoinsBet.text);
        Assert.Equal(50, gm.userData.coinsAcumulated);

        // Ana plays the secret challenge from her feed, lasts longer and wins the bet.
        LogIn("Ana");
        // Ana's feed holds seven cards, one of them the secret challenge.
        Assert.True(FeedTests.OpenFeed(7));
        FeedTests.Card("secret_challenge").FeedAction(0);
        Assert.Equal(10, gm.challengeBet);
        Assert.True(Play(6) == game.cvWinner && game.winChallenge.activeSelf);
        Assert.Equal("Bo", game.rivalName.text);
        Assert.Equal("10", game.txtCoinsGained.text);
        // Ana lasts 6 seconds against Bo's 3 and wins the 10 coins: Ana has 30 + 10 = 40 and Bo 50
        // − 10 = 40.
        Assert.Equal((40, 40), (gm.userData.coinsAcumulated, server.Players[0].balance));
        Assert.Equal(40, server.Players[1].balance);

        // Ana challenges Bo back from the challenge list; Bo answers from his feed and loses again.
        gm.currentControl = null;
        game.clickContinueLevel();
        Assert.True(RunUntilScene("Feed") && RunUntilAnswered());
        ControlScenes.instance.GoToChallenge();
        Assert.True(RunUntilScene("Challenge"));
        var list = ChallengeListTests.Build();
        Assert.True(Engine.RunUntil(() => TestScene.Content(list.svWorld).childCount == 1));
        TestScene.Content(list.svWorld).GetChild(0).GetComponent<ControlButtons>().ChallengeChallenge();
        // Both now hold 40, so the bet starts at 40.
        Assert.Equal("40", AjusteaPuesta.instance.inputText.text);
        AjusteaPuesta.instance.inputText.text = "5";
        AjusteaPuesta.instance.ButtonChallenge("Amigos");
        Play(6);
        Assert.True(game.waitChallenge.activeSelf);

        LogIn("Bo");
        Assert.True(FeedTests.OpenFeed(8));
        FeedTests.Card("pending_challenge").FeedAction(0);
        // Bo plays 1 second against Ana's 6 and loses 5: he has 40 − 5 = 35, and Ana has 40 + 5 =
        // 45 with her second win and no loss.
        Assert.True(Play(1) == game.cvOver && game.buttonsRematch.activeSelf);
        Assert.Equal("You lose 5 coins on the challenge bet", game.txtYouLoseText.text);
        Assert.Equal((35, 35), (gm.userData.coinsAcumulated, server.Players[1].balance));
        Assert.Equal((45, 2, 0), (server.Players[0].balance, server.Players[0].wins, server.Players[0].losses));

        // The rematch reuses the bet panel inside containerOnline. The typed 999 is capped to 35,
        // Bo's balance and the lower one, and becomes the third challenge.
        game.ApuestaRematch();
        Assert.True(game.cvApuesta.activeSelf && game.containerOnline.activeSelf);
        Assert.Equal(game.containerOnline.transform.Find("TextMeshPro - InputField").GetComponent<TMPro.TMP_InputField>(), AjusteaPuesta.instance.inputText);
        AjusteaPuesta.instance.inputText.text = "999";
        Engine.Frame();
        AjusteaPuesta.instance.ButtonChallenge("Amigos");
        Assert.True(Engine.RunUntil(() => server.Challenges.Count == 3));
        Assert.Equal((bo, ana, 35), (server.Challenges[2].challenger, server.Challenges[2].challenged, server.Challenges[2].bet));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABetThatTheServerRefusesShowsItsMessageAndFreesTheButton()
    {
        int ana = SignUp("Ana", 30);
        SignUp("Bo", 50);
        var ranking = RankingTests.Build();
        Assert.True(Engine.RunUntil(() => TestScene.Content(ranking.svWorld).childCount == 2));
        TestScene.Content(ranking.svWorld).Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).Single(r => r.user_id == ana).ChallengeRanking();
        // A bet of 0 reaches the server, which refuses it. Its message is shown, no challenge is
        // stored, and pressedChallenge is reset so the button works again.
        AjusteaPuesta.instance.inputText.text = "0";
        AjusteaPuesta.instance.ButtonChallenge("Mundial");
        Assert.True(Engine.RunUntil(() => MNPopup.Shown.Count == 1));
        Assert.Empty(server.Challenges);
        Assert.Equal("The bet must be positive", MNPopup.Shown[0].message);
        Assert.False(AjusteaPuesta.instance.pressedChallenge);

        // A failure with an empty body shows the error and frees the button too.
        AnswerEveryRequestWith(504, "");
        AjusteaPuesta.instance.inputText.text = "5";
        AjusteaPuesta.instance.ButtonChallenge("Mundial");
        Assert.True(Engine.RunUntil(() => MNPopup.Shown.Count == 2));
        Assert.StartsWith("504", MNPopup.Shown[1].message);
        Assert.False(AjusteaPuesta.instance.pressedChallenge);
    }
}
