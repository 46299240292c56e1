/*
 * Checks that PersistentUserData writes a UserData to Solnetro.dat under the persistent data path
 * and reads it back, including its nested character, coin and Facebook friend lists. It also
 * checks that a missing or unreadable file gives a new, empty profile instead of an exception.
 */
using System.Collections.Generic;
using Xunit;

public class SavedProfileTests : GameTest
{
    [Fact]
    public void ProfileRoundTripsThroughTheSaveFile()
    {
        var data = new UserData
        {
            alreadyOpened = true,
            mainId = 7,
            coinsAcumulated = 120,
            language = "SP",
            characters = new List<ViewCharacter> { new ViewCharacter { id = 3, nameCharacter = "Cris", nameUniform = "u3", url = "http://x/b3" } },
            viewCoins = new List<ViewCoins> { new ViewCoins { player_id = 7, coins = 5, entity = "Arcade" } },
            fbFriends = new List<object> { new Dictionary<string, object> { ["id"] = "11", ["name"] = "Ana" } },
        };
        PersistentUserData.SaveUserData(data);

        UserData loaded = PersistentUserData.LoadUserData();
        Assert.True(loaded.alreadyOpened);
        Assert.Equal(7, loaded.mainId);
        Assert.Equal(120, loaded.coinsAcumulated);
        Assert.Equal("SP", loaded.language);
        Assert.Equal("Cris", loaded.characters[0].nameCharacter);
        Assert.Equal(5, loaded.viewCoins[0].coins);
        // Friend entries come back as Dictionary<string, object>, so code reading fbFriends can
        // cast each entry and index it by key.
        Assert.Equal("Ana", ((Dictionary<string, object>)loaded.fbFriends[0])["name"]);
    }

    [Fact]
    public void MissingOrDamagedSaveGivesANewProfile()
    {
        Assert.False(PersistentUserData.LoadUserData().alreadyOpened);
        // Plain text in place of a profile must still load, giving mainId 0 rather than throwing.
        System.IO.File.WriteAllText(UnityEngine.Application.persistentDataPath + "/Solnetro.dat", "not a profile");
        Assert.Equal(0, PersistentUserData.LoadUserData().mainId);
    }
}
