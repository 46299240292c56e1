/*
 * Registers a hand-built Perfil scene, then opens it once as a friend's profile from a list row
 * and once as the logged-in player's own profile. It checks the name, coins, characters and
 * buttons ProfileBH shows in each case. Ana ends with 30 coins: 80 reported at sign-up minus 50
 * spent in Store. Her own profile adds a rank, her character list, picking a character and sharing
 * that character's image through Facebook.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : ListTests
{
    /// <summary>
    /// Static so the scene builder lambda can hand the ProfileBH it creates back to the test body.
    /// </summary>
    static ProfileBH profile;

    /// <summary>What the profile scene holds: the screen, the character preview and its prefabs.</summary>
    static void RegisterProfileScene() => SceneManager.Register("Perfil", () =>
    {
        profile = new GameObject("Profile").AddComponent<ProfileBH>();
        profile.head = TestScene.Child(profile.transform, "head");
        profile.head.AddComponent<Animator>();
        profile.body = TestScene.Child(profile.transform, "body");
        profile.body.AddComponent<Animator>();
        TestScene.Child(profile.body.transform, "mesh").AddComponent<MeshRenderer>();
        profile.character = TestScene.Prefab<DataCharacter>("character");
        profile.character.AddComponent<Image>();
        profile.copa = TestScene.Prefab<Image>("copa");
        profile.generico = TestScene.Prefab<Animator>("generico");
        profile.defaultTexture = new Texture2D(2, 2);
        profile.containerWorld = TestScene.BetContainer(profile.transform, "containerWorld");
        profile.containerFriends = TestScene.BetContainer(profile.transform, "containerFriends");
        profile.ajusteApuesta = TestScene.BetPanel(profile.transform);
        TestScene.Fill(profile);
    });

    [Fact]
    public void OwnAndFriendProfilesAreBuiltFromTheServersProfileAndShareOrChallenge()
    {
        int ana = SignUp("Ana", 80);
        gm.ReportCoins(-50, "Store", 3);
        Assert.True(Engine.RunUntil(() => gm.userData.viewCoins.Count == 0));
        SignUp("Bo", 20);
        RegisterProfileScene();

        // A stand-alone friends scroll view with one row in its content; setting the row's user_id
        // to Ana is what makes GoToProfile open her profile rather than the current player's.
        var list = TestScene.ScrollView(null, "svFriends");
        var row = TestScene.Prefab<ControlButtons>("row").GetComponent<ControlButtons>();
        row = Object.Instantiate(row.gameObject, TestScene.Content(list)).GetComponent<ControlButtons>();
        row.user_id = ana;
        row.GoToProfile("Challenge");
        Assert.True(RunUntilScene("Perfil"));
        Assert.True(Engine.RunUntil(() => profile.charactersParent.childCount == 1));

        // Opened from another player's row, the profile is expected to be in friend mode, showing
        // Ana's name and her 30 coins, the challenge button and the friends bet container.
        Assert.True(gm.isProfileFriend);
        Assert.Equal("Ana", profile.userName.text);
        Assert.Equal("30", profile.monedas.text);
        Assert.True(profile.buttonChallenge.activeSelf && profile.containerFriends.activeSelf);
        Assert.Equal("Jimenez", profile.charactersParent.GetChild(0).GetComponent<DataCharacter>().character.prefab_name);

        profile.ChallengeProfile();
        Assert.True(profile.ajusteApuesta.activeSelf);
        // The bet panel opens with 20, the coins Bo was given; Bo is the player logged in at this
        // point.
        Assert.Equal("20", AjusteaPuesta.instance.inputText.text);

        // Logging in as Ana and opening the profile makes it her own, so the rank and own-profile
        // panel show, and the challenge button is hidden.
        Cloud.instance.LogIn("Ana@mail.test", "pw");
        Assert.True(RunUntilScene("Challenge"));
        ControlScenes.instance.GoToProfile();
        Assert.True(RunUntilScene("Perfil"));
        // Waiting for heads to contain 11 matters because picking the first character below is
        // expected to set idHead to 11.
        Assert.True(Engine.RunUntil(() => profile.userName.text == "Ana" && profile.heads != null && profile.heads.ContainsKey(11)));
        Assert.Equal("1", profile.puesto.text);
        Assert.True(profile.perfilUser.activeSelf);
        Assert.False(profile.buttonChallenge.activeSelf);
        Assert.Equal("Feed", gm.prevProfileScene);
        Assert.Contains(gm.userData.characters, c => c.id == 11);

        var jimenez = profile.charactersParent.GetChild(0).GetComponent<DataCharacter>();
        jimenez.ButtonCharacter();
        Assert.Equal(11, gm.userData.idHead);
        Assert.True(profile.cvCharacterDesc.activeSelf);
        LogInToFacebook("8008");
        profile.SharePersonaje();
        // Sharing is expected to post the picked character's shareImageUrl through Facebook.
        Assert.Equal(jimenez.character.shareImageUrl, Facebook.Unity.FB.Shared.Last().ToString());
    }
}
