/*
 * Two tests drive game screens end to end against the inherited fake server and game manager.
 * StoreTests registers a builder for the Store scene that fills the static store and then signs up
 * a player with 30 coins. It buys with coins, earns coins from an ad and a report, and buys a coin
 * pack and characters through the fake billing. It checks each step against both the server's
 * player record and local user data. PlayerSetUpTests saves two owned characters, waits for their
 * bundles to load, cycles each body part and checks the saved choice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class StoreTests : ListTests
{
    /// <summary>
    /// Reassigned by the builder each time the Store scene opens, so after the second GoToStore it
    /// points at the new instance.
    /// </summary>
    static StoreBH store;

    /// <summary>What the store scene holds: the list and its prefabs, the new-character preview (the purchaser is on Loading).</summary>
    static void RegisterStoreScene() => SceneManager.Register("Store", () =>
    {
        store = new GameObject("Store").AddComponent<StoreBH>();
        store.myCamera = new GameObject("StoreCamera", typeof(Camera)).GetComponent<Camera>();
        store.myCamera.gameObject.AddComponent<ForceIphoneXStore>();
        // Sets public StoreBH fields by reflection, so these strings must match the field names
        // exactly.
        foreach (var name in new[] { "coinsProduct", "characterOffer", "character", "characterIAP" })
            typeof(StoreBH).GetField(name).SetValue(store, TestScene.Prefab<ControlButtons>(name));
        store.legendaryContainer = Engine.Prefab(new GameObject("legendaryContainer"));
        store.rareContainer = Engine.Prefab(new GameObject("rareContainer"));
        store.charactersContainer = Engine.Prefab(TestScene.ScrollView(null, "charactersContainer"));
        store.body = new GameObject("body", typeof(Animator));
        TestScene.Child(store.body.transform, "mesh").AddComponent<MeshRenderer>();
        // Runs last because Fill only fills fields that are still empty, which leaves the ones set
        // above untouched.
        TestScene.Fill(store);
    });

    /// <summary>
    /// Instantiated cards are told apart by their prefab name plus the "(Clone)" suffix, wherever
    /// they sit under mainParent.
    /// </summary>
    static ControlButtons[] Cards(string prefab) => store.mainParent.GetComponentsInChildren<ControlButtons>().Where(c => c.name == prefab + "(Clone)").ToArray();

    [Fact]
    public void TheStoreSellsForCoinsAndThroughBillingAndRewardsAnAd()
    {
        int ana = SignUp("Ana", 30);
        RegisterStoreScene();
        ControlScenes.instance.GoToStore();
        Assert.True(RunUntilScene("Store"));
        // The "USD" sign shows that billing prices have reached the coin cards, not just that the
        // cards exist.
        Assert.True(Engine.RunUntil(() => store.mainParent.transform.childCount == 4 && Cards("coinsProduct")[0].textSignoWhite.text == "USD"));
        Assert.Equal(new[] { "coinsProduct(Clone)", "coinsProduct(Clone)", "legendaryContainer(Clone)", "rareContainer(Clone)" }, store.mainParent.transform.Cast<Transform>().Select(t => t.name));
        var jimenez = Cards("character").Single();
        Assert.Equal((11, 50, 3), (jimenez.idCharacter, jimenez.amount, jimenez.product_id));
        Assert.Equal(new[] { 12, 13 }, Cards("characterIAP").Select(c => c.idCharacter).OrderBy(i => i));
        Assert.Equal("23:59:59", Cards("characterOffer").Single().life_time.text);

        // The card costs 50 and Ana has 30, so the purchase is refused with a popup.
        jimenez.PurchaseProductCoins();
        Assert.Equal("Not enought coins!", MNPopup.Shown.Last().title);
        store.ShowAd();
        // The ad raises the balance from 30 to 40. The emptied viewCoins queue shows that the
        // report was answered.
        Assert.True(Engine.RunUntil(() => server.Players[0].balance == 40 && gm.userData.viewCoins.Count == 0));
        // 40 + 60 = 100, which is enough for the 50-coin character.
        gm.ReportCoins(60, "Arcade", 0);
        Assert.True(Engine.RunUntil(() => gm.userData.viewCoins.Count == 0));

        jimenez.PurchaseProductCoins();
        // The local total drops to 100 − 50 = 50 at once, before the server confirms.
        Assert.Equal("50", store.coinsMain.text);
        Assert.True(Engine.RunUntil(() => server.Players[0].items.Contains(11) && store.head.name == "Jimenez(Clone)"));
        Assert.Equal((50, 50), (gm.userData.coinsAcumulated, server.Players[0].balance));
        // The new-character preview canvas replaces the main list.
        Assert.True(store.cvJugadorNuevo.activeSelf && store.cvCoins.activeSelf && !store.cvMain.activeSelf);
        jimenez.PurchaseProductCoins();
        Assert.Equal("Already purchased!", MNPopup.Shown.Last().title);

        var pack = Cards("coinsProduct")[0];
        // PayNextPurchase is not set, so billing does not pay, and no transaction or coins may
        // follow.
        pack.PurchaseCoins();
        // Earlier coin reports can be answered more than once; their answers set the total, so they are let through first.
        Assert.True(Engine.RunUntil(() => WWW.Pending == 0));
        // The extra half second gives a late answer time to arrive before the totals are checked.
        Engine.Run(0.5f);
        Assert.Equal(50, gm.userData.coinsAcumulated);
        Assert.Empty(server.Transactions);
        // The fake billing pays only the next purchase, so the flag is set again before each paid
        // buy.
        UnityPurchasing.PayNextPurchase = true;
        pack.PurchaseCoins();
        Assert.True(Engine.RunUntil(() => server.Transactions.Count == 1 && gm.userData.viewTransactions.Count == 0));
        Assert.Equal((50 + pack.amount, 50 + pack.amount), (gm.userData.coinsAcumulated, server.Players[0].balance));

        var marcelo = Cards("characterIAP").Single(c => c.idCharacter == 12);
        UnityPurchasing.PayNextPurchase = true;
        marcelo.PurchaseProduct();
        Assert.True(Engine.RunUntil(() => server.Players[0].items.Contains(12) && store.head.name == marcelo.prefabName + "(Clone)"));
        store.PlayWith();
        // PlayWith dresses the player fully as the newly bought character 12.
        Assert.Equal((12, 12, 12), (gm.userData.idHead, gm.userData.idUniform, gm.userData.idShoes));
        // Only positive ids are compared, so other saved entries do not affect the check.
        Assert.Equal(new[] { 11, 12 }, PersistentUserData.LoadUserData().characters.Select(c => c.id).Where(i => i > 0));

        ControlScenes.instance.GoToStore();
        Assert.True(RunUntilSceneOpened("Store", 2) && Engine.RunUntil(() => Cards("coinsProduct").Length == 2 && Cards("coinsProduct")[0].textSignoWhite.text == "USD"));
        var zombie = Cards("characterOffer").Single();
        // This unpaid attempt still records the product id but must not grant character 14.
        zombie.PurchaseProduct();
        Engine.Run(0.5f);
        Assert.Equal("offer_zombie", UnityPurchasing.Purchases.Last());
        Assert.DoesNotContain(14, server.Players[0].items);
        UnityPurchasing.PayNextPurchase = true;
        zombie.PurchaseProduct();
        Assert.True(Engine.RunUntil(() => server.Players[0].items.Contains(14)));
        var cris = Cards("characterIAP").Single(c => c.idCharacter == 13);
        UnityPurchasing.PayNextPurchase = true;
        cris.PurchaseProduct();
        // RunUntilAnswered lets the remaining answers settle before viewTransactions is checked
        // for emptiness.
        Assert.True(Engine.RunUntil(() => server.Players[0].items.Contains(13) && store.head.name == "Cris(Clone)") && RunUntilAnswered());
        Assert.Empty(gm.userData.viewTransactions);
    }
}

public class PlayerSetUpTests : ServerTest
{
    [Fact]
    public void SetUpCyclesTheOwnedCharactersAndSavesTheChoice()
    {
        Launch();
        Assert.True(RunUntilScene("Main"));
        var gm = GameManager.Instance;
        // Bundle URLs point at the test server, which serves the heads loaded below.
        gm.userData.characters.Add(new ViewCharacter { id = 11, nameCharacter = "Jimenez", nameUniform = "jimenez", url = server.Url + "/bundles/Jimenez" });
        gm.userData.characters.Add(new ViewCharacter { id = 12, nameCharacter = "Marcelo", nameUniform = "marcelo", url = server.Url + "/bundles/Marcelo" });
        PersistentUserData.SaveUserData(gm.userData);

        ConfigurationPlayerBH config = null;
        // Each list starts with one generic entry with id 0. The loaded bundles are appended after
        // it.
        Engine.Build(() =>
        {
            config = new GameObject("Config").AddComponent<ConfigurationPlayerBH>();
            var generic = Engine.Prefab(new GameObject("generic", typeof(Animator), typeof(MeshRenderer)));
            config.heads = new List<Heads> { new Heads(0, generic) };
            config.uniforms = new List<Uniforms> { new Uniforms(0, new Texture2D(1, 1)) };
            config.shoes = new List<Uniforms> { new Uniforms(0, new Texture2D(1, 1)) };
            TestScene.Fill(config);
        });
        // Three heads means the generic one plus both bundles.
        Assert.True(Engine.RunUntil(() => config.heads.Count == 3));
        // The bundles load side by side, so the list follows the order they arrive in.
        Assert.Equal(new[] { "Jimenez", "Marcelo" }, config.heads.Skip(1).Select(h => h.head.name).OrderBy(n => n));

        // Moves from index 0 to 1.
        config.NextHead();
        Assert.Equal(config.heads[1].head.name + "(Clone)", config.curHead.name);
        config.PrevHead();
        // Two steps back go 1 → 0 and then wrap to 2, the last entry.
        config.PrevHead();
        Assert.Equal(config.heads[2].head.name + "(Clone)", config.curHead.name);
        config.NextUniform();
        Assert.Equal(config.uniforms[1].uniform, config.curUniform.material.mainTexture);
        // Going back from shoe 0 wraps to index 2.
        config.PrevShoe();
        Assert.Equal(config.shoes[2].uniform, config.curShoes2.material.mainTexture);
        config.SaveConfig();
        var saved = PersistentUserData.LoadUserData();
        Assert.Equal((config.heads[2].id, config.uniforms[1].id, config.shoes[2].id), (saved.idHead, saved.idUniform, saved.idShoes));
        // The head was saved from index 2 and the uniform from index 1, so different ids show that
        // each part is saved separately.
        Assert.NotEqual(saved.idHead, saved.idUniform);
    }
}
