/*
 * Holds the game's session state in one lazily created shared object: the current game state, mode
 * flags, bets and the signed-in user's data. SetGameState records the new state and raises the
 * handler event so subscribers react to it. GoToChallenge reads the Levels XML resource, gives the
 * matching level node to ScreenManager, stores the item list and bet, and requests a loading
 * switch to the gameplay scene. ReportCoins and ReportTransaction add a timestamped record to
 * userData, save it through PersistentUserData, then send every stored record of that kind to
 * Cloud once the user has a positive mainId.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Types;
using UnityEngine;

/// <summary>
/// Class that stores relevant information of the game.
/// </summary>
public class GameManager {
    /// <summary>
    /// Static, so it counts every SetGameState call across all instances.
    /// </summary>
    static int stateChangeCount = 0;
    public static GameManager instance;
    public GameManager()
    {

    }

    public UserData userData { get; set; }

    /// <summary>
    /// Creates the shared object on first read, and later reads return that same object. Code that
    /// reads the instance field directly sees null until this getter or another assignment has run.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new GameManager();
            }
            return instance;
        }
    }
    public GameState gameState { get; private set; }

    public event changeHandler handler;

    /// <summary>
    /// The state is stored before handler runs, so subscribers reading gameState see the value just
    /// passed.
    /// </summary>
    public void SetGameState(GameState state)
    {
        stateChangeCount++;
        gameState = state;
        handler(state);
    }

    public List<int> itemsDistOrPu { get; set; }
    public ViewChallengePlayed currentChallenge { get; set; }
    public int tutoChallengeBet { get; set; }
    public int challengeBet { get; set; }
    public bool isInfinite { get; set; }
    public bool isChallenge { get; set; }
    public bool isTutoArcade { get; set; }
    public bool isProfileFriend { get; set; }
    public bool hasEvent { get; set; }
    public string prevProfileScene { get; set; }
    public string prevChallengeScene { get; set; }
    public int idCurrentUser { get; set; }

    public ControlButtons currentControl { get; set; }

    public void GoToChallenge(string nameLevel, List<int> dist, List<int> pu, int bet)
    {
        GameManager.Instance.isInfinite = false;
        XDocument doc;
        IEnumerable<XElement> level;
        //Parsea XML
        TextAsset textAsset = Resources.Load("Levels") as TextAsset;
        doc = XDocument.Parse(textAsset.text);

        level = doc.Root.Elements("Nivel");
        //Recorre buscando el nivel correspondiente
        foreach (var node in level)
        {
            //Si lo encuentra, lo guarda en el singleton
            if (node.Attribute("Nombre").Value == nameLevel)
            {
                // The loop does not stop at a match, so if several levels share the name the last
                // one wins. If none matches, ScenarioACargar keeps its previous value.
                Singleton<ScreenManager>.instance.ScenarioACargar = node;
            }
        }

        // A new list is made on each call, dropping earlier contents. dist entries come first,
        // then pu: dist [1,2] and pu [5] give [1,2,5].
        GameManager.instance.itemsDistOrPu = new List<int>();
        foreach (var item in dist)
        {
            GameManager.instance.itemsDistOrPu.Add(item);
        }
        foreach (var item in pu)
        {
            GameManager.instance.itemsDistOrPu.Add(item);
        }
        GameManager.instance.challengeBet = bet;
        Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO];
        Singleton<ScreenManager>.instance.chargeLoading = true;
        GameManager.instance.isChallenge = true;
    }


    public void ReportCoins(int coins, string entity, int entityId)
    {
        ViewCoins vc = new ViewCoins();
        // mainId may still be 0 here; the pending pass fills player_id in once a positive id
        // exists.
        vc.player_id = GameManager.instance.userData.mainId;
        vc.coins = coins;
        vc.entity = entity;
        vc.entity_id = entityId;
        vc.registered_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        if (GameManager.instance.userData.viewCoins == null)
        {
            GameManager.instance.userData.viewCoins = new List<ViewCoins>();
            GameManager.instance.userData.viewCoins.Add(vc);
        }
        else
        {
            GameManager.instance.userData.viewCoins.Add(vc);
        }

        // The record is saved before sending, so it is kept locally even when the pending pass
        // sends nothing.
        PersistentUserData.SaveUserData(GameManager.instance.userData);
        RecorreTransaccionesCoinsPendientes();
    }

    /// <summary>
    /// Sends every stored coin record on each call. Nothing is removed from the list here, so each
    /// call sends the same records again.
    /// </summary>
    public void RecorreTransaccionesCoinsPendientes()
    {
        if (GameManager.instance.userData.mainId > 0 && GameManager.instance.userData.viewCoins != null)
        {
            foreach (var coins in GameManager.instance.userData.viewCoins)
            {
                if (coins.player_id == 0)
                {
                    coins.player_id = GameManager.instance.userData.mainId;
                }
                if (coins.entity == "Arcade")
                {
                    // Arcade records always take the current idCampaign, overwriting the entity_id
                    // they were reported with.
                    coins.entity_id = GameManager.instance.userData.idCampaign;
                }
                Singleton<Cloud>.instance.NoticeCoins(coins);
            }
        }
    }

    /// <summary>
    /// Follows the same add, save, then send pattern as ReportCoins, for product purchases.
    /// </summary>
    public void ReportTransaction(int entityId)
    {
        ViewTransaction vt = new ViewTransaction();
        vt.player_id = GameManager.instance.userData.mainId;
        vt.product_id = entityId;
        vt.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        if (GameManager.instance.userData.viewTransactions == null)
        {
            GameManager.instance.userData.viewTransactions = new List<ViewTransaction>();
            GameManager.instance.userData.viewTransactions.Add(vt);
        }
        else
        {
            GameManager.instance.userData.viewTransactions.Add(vt);
        }

        PersistentUserData.SaveUserData(GameManager.instance.userData);
        RecorreTransaccionesTransaccionesPendientes();
    }

    public void RecorreTransaccionesTransaccionesPendientes()
    {
        // Records are sent only once the user has a positive mainId; until then they stay saved
        // locally.
        if (GameManager.instance.userData.mainId > 0)
        {
            foreach (var transaction in GameManager.instance.userData.viewTransactions)
            {
                if (transaction.player_id == 0)
                {
                    transaction.player_id = GameManager.instance.userData.mainId;
                }
                
                Singleton<Cloud>.instance.NoticeTransaction(transaction);
            }
        }
    }
}
