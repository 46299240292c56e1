/*
 * Tests the team event screen: joining a team for a price, getting the team's character, and
 * challenging for the team. RegisterEventScene builds the WorldCup scene for EventBH from row
 * prefabs, a bet container and a bet panel. The test reaches the scene through the feed's event
 * card after two sign-ups. Checks read EventBH's three team lists, the server's registrations and
 * challenges, and the player's balance and items.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EventTests : ListTests
{
    /// <summary>
    /// Set each time the scene builder runs, so it points at the latest loaded event screen.
    /// </summary>
    static EventBH events;

    /// <summary>What the event scene holds: the team lists and their row prefabs, the join dialog and the bet panel.</summary>
    static void RegisterEventScene() => SceneManager.Register("WorldCup", () =>
    {
        events = new GameObject("Event").AddComponent<EventBH>();
        foreach (var name in new[] { "team", "teamChallenge", "teamCompacto" })
        {
            var row = TestScene.Prefab<ControlButtons>(name);
            TestScene.Child(row.transform, "Join");
            // The prefab is put into EventBH's public field of the same name by reflection. If no
            // such field exists, GetField returns null and SetValue throws.
            typeof(EventBH).GetField(name).SetValue(events, row);
        }
        events.containerMundial = TestScene.BetContainer(events.transform, "containerMundial");
        events.ajusteApuesta = TestScene.BetPanel(events.transform);
        TestScene.Fill(events);
    });

    static ControlButtons[] Rows(Transform parent) => parent.Cast<Transform>().Select(t => t.GetComponent<ControlButtons>()).ToArray();

    /// <summary>Opens the event from the feed's event card, as its action does.</summary>
    void OpenEventFromFeed(int cards)
    {
        Assert.True(FeedTests.OpenFeed(cards));
        FeedTests.Card("event").FeedAction(0);
        Assert.True(RunUntilScene("WorldCup"));
    }

    [Fact]
    public void APlayerJoinsAnEventTeamGetsItsCharacterAndChallengesForIt()
    {
        SignUp("Bo", 5);
        // Ana signs up last with 50 coins; her server record is Players[1].
        int ana = SignUp("Ana", 50);
        FeedTests.RegisterFeedScene();
        RegisterEventScene();
        GameplayScene.Register();
        OpenEventFromFeed(6);
        Assert.True(Engine.RunUntil(() => events.parentTeamChallenge.childCount == 4 && events.parentTeamSubscription.childCount == 4));
        Assert.Equal(4, events.parentCompacto.childCount);
        Assert.False(events.chooseEvent.activeSelf);
        Assert.Equal(new[] { "Team 1", "Team 2", "Team 3", "Team 4" }, Rows(events.parentTeamSubscription).Select(r => r.teamName.text));
        Assert.Equal("48:00:00", events.time.text);

        Rows(events.parentTeamSubscription).Single(r => r.team.team_id == 2).JoinEventTeam();
        Assert.True(events.dialogConfirmJoin.activeSelf);
        // The join dialog shows the team, its character and a price of 10.
        Assert.Equal(("Team 2", "Team 2 kit", "10"), (events.teamName.text, events.charDescription.text, events.priceText.text));
        events.ConfirmJoinTeam();
        Assert.True(Engine.RunUntil(() => !events.dialogConfirmJoin.activeSelf));
        var row = Rows(events.parentTeamChallenge).Single(r => r.team.team_id == 2);
        Assert.False(row.transform.Find("Join").gameObject.activeSelf);
        Assert.True(events.challengeCountryScreen.activeSelf);
        // Joining costs 10, taking Ana from 50 to 40 on the server. It grants item 22, which
        // becomes the head and the newest character.
        Assert.Equal((22, 22), (gm.userData.idHead, gm.userData.characters.Last().id));
        var registration = server.Registrations.Single();
        Assert.Equal((ana, 2), (registration.player_id, registration.team_id));
        Assert.Equal(40, server.Players[1].balance);
        Assert.Contains(22, server.Players[1].items);
        Engine.Run(6);

        row.ChallengeEvent();
        // With no rival, the bet starts at the player's whole balance.
        Assert.Equal(gm.userData.coinsAcumulated.ToString(), AjusteaPuesta.instance.inputText.text);
        AjusteaPuesta.instance.inputText.text = "10";
        AjusteaPuesta.instance.ButtonChallengeEvent("Event");
        Assert.True(RunUntilScene("GameplayInfinito"));
        var challenge = server.Challenges.Single();
        // An event challenge has no challenged player (0) and carries event 1, team 2 and the bet
        // of 10; itemsDistOrPu then holds items 1 to 4.
        Assert.Equal((ana, 0, 1, 2, 10), (challenge.challenger, challenge.challenged, challenge.eventId, challenge.teamId, challenge.bet));
        Assert.Equal(new[] { 1, 2, 3, 4 }, gm.itemsDistOrPu);

        // Back in the feed the player has an event, so the event screen goes straight to the team's challenge.
        game().clickContinueLevel();
        Assert.True(RunUntilScene("Feed"));
        OpenEventFromFeed(6);
        Assert.True(Engine.RunUntil(() => events.parentTeamChallenge.childCount == 4));
        // Already registered, the player lands on the team challenge screen rather than the team
        // choice, and the joined row keeps its Join button hidden.
        Assert.True(events.challengeCountryScreen.activeSelf && !events.chooseTeamScreenarrow.activeSelf);
        Assert.False(Rows(events.parentTeamChallenge).Single(r => r.team.team_id == 2).transform.Find("Join").gameObject.activeSelf);

        // An event of three teams lists the three.
        server.Event.teams.RemoveAt(3);
        Cloud.instance.DownloadEventDetail(1);
        Assert.True(Engine.RunUntil(() => events.parentTeamSubscription.childCount == 3));
        Assert.Equal(3, events.parentCompacto.childCount);
        Assert.Empty(Engine.Exceptions);
    }

    static GamePlayBH game() => GameplayScene.game;
}
