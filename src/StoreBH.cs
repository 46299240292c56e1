/*
 * Runs the store scene. Start shows the saved coin total and asks Cloud to download the store, and
 * ArmaStore turns a ViewStore into product buttons and registers in-app products with Purchaser. A
 * finished rewarded ad or a purchase switches from the main canvas to the coins canvas, narrows
 * the camera through ForceIphoneXStore and counts the coin label up in a coroutine; BackToMain
 * reverses that switch. ChangeCharacter previews a character from the AssetBundle ab, which must
 * be set before the call. The bundle is unloaded on leaving the preview, on playing, or when this
 * component goes away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Advertisements;

public class StoreBH : Singleton<StoreBH>
{

    public Camera myCamera;
    public GameObject cvMain;
    public GameObject cvCoins;
    public GameObject mainParent;
    public GameObject coinsProduct;
    public GameObject legendaryContainer;
    public GameObject rareContainer;
    public GameObject characterOffer;
    public GameObject charactersContainer;
    public GameObject character;
    public GameObject characterIAP;
    public TextMeshProUGUI coins;
    public TextMeshProUGUI coinsMain;
    /// <summary>
    /// The default is replaced by vs.ad_coins in ArmaStore. It is both the reward per finished ad
    /// and the step count in SumaCoins.
    /// </summary>
    public int coinsPerAd = 10;
    public bool anunciosVistos = false;
    /// <summary>
    /// Stops ShowAd from starting a second ad while one is pending; HandleShowResult clears it for
    /// every result.
    /// </summary>
    private bool viendoAnuncio = false;

    /*Change Character*/
    public Transform parent;
    public GameObject cvJugadorNuevo;
    public GameObject head;
    public GameObject body;
    public Renderer curUniform;
    public Renderer curUniform2;
    public Renderer curShoes;
    public Renderer curShoes2;

    // Specify the name of the ad unit placement you want to show ads for.
    public string placementId = "rewardedVideo";
    /// <summary>
    /// Must hold a loaded bundle before ChangeCharacter runs, since assets are read from it without
    /// a null check.
    /// </summary>
    public AssetBundle ab;
    /// <summary>
    /// The character shown by ChangeCharacter, whose id PlayWith saves.
    /// </summary>
    private ViewCharacter vc;
    private GameManager gm;

    /// <summary>
    /// gm is cached here, so GameManager.instance must already exist when this Awake runs.
    /// </summary>
    void Awake()
    {
        gm = GameManager.instance;
    }

    void Start()
    {
        coinsMain.text = gm.userData.coinsAcumulated.ToString();
        Cloud.instance.DownLoadStore(gm.userData.mainId);
    }

    #region advertisements

    /// <summary>
    /// Only a finished ad grants coins; skipped and failed ads only write to the log.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            anunciosVistos = true;
            // The label is set to the total before the reward, so SumaCoins can count from the old
            // value to the new one. For example, with 50 coins and coinsPerAd 10, the label shows
            // 50, 60 is saved, and the animation shows 51 through 60.
            coins.text = gm.userData.coinsAcumulated.ToString();
            gm.userData.coinsAcumulated += coinsPerAd;
            PersistentUserData.SaveUserData(gm.userData);
            cvMain.SetActive(false);
            cvCoins.SetActive(true);
            myCamera.GetComponent<ForceIphoneXStore>().OnEnableStore();
            GameManager.instance.ReportCoins(coinsPerAd, "Ad", 0);
            StartCoroutine("SumaCoins");
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
        // Reset for every result, so the next ShowAd call can go ahead.
        viendoAnuncio = false;
    }

    /// <summary>
    /// The coroutine is started by name, so the string must match the method name exactly. The coin
    /// label must already hold the pre-purchase total, because the count-up starts from its text.
    /// </summary>
    public void MuestraCVFinal(int cantidad)
    {
        cvMain.SetActive(false);
        cvCoins.SetActive(true);
        myCamera.GetComponent<ForceIphoneXStore>().OnEnableStore();
        StartCoroutine("SumaCoinsComprados", cantidad);
    }

    /// <summary>
    /// Counts the label up in steps of 10, the last step only what is left. For example, cantidad
    /// 100 gives a timer of 0.01s and 10 steps, each lasting at least one frame. A cantidad of 0
    /// runs no steps.
    /// </summary>
    IEnumerator SumaCoinsComprados(int cantidad)
    {
        yield return new WaitForSeconds(1.5f);
        float timer = 1f / cantidad;
        int counter = cantidad;
        int n = int.Parse(coins.text);
        while (counter > 0)
        {

            // Example: a cantidad of 25 adds 10, 10 and then 5 as counter goes from 25 to 15, then
            // 5, then -5, ending at the starting value plus 25.
            n += counter < 10 ? counter : 10;
            counter -= 10;
            coins.text = n.ToString();
            yield return new WaitForSeconds(timer);
        }
    }

    /// <summary>
    /// Adds one coin per step, with timer = 1/coinsPerAd. For example, 10 coins give 10 steps of
    /// 0.1 s after the 1.5 s wait. A coinsPerAd of 0 makes the timer infinite, but no step runs.
    /// </summary>
    IEnumerator SumaCoins()
    {
        yield return new WaitForSeconds(1.5f);
        float timer = 1f / coinsPerAd;
        int counter = coinsPerAd;
        int n = int.Parse(coins.text);
        while (counter > 0)
        {
            counter--;
            n++;
            coins.text = n.ToString();
            yield return new WaitForSeconds(timer);
        }
    }

    #endregion

    #region store
    /// <summary>
    /// Products are instantiated under mainParent in a fixed order: coin packs, then the legendary
    /// section, then the rare section. That order sets their order in the layout. A section's
    /// container is created only when its offer list or character list is non-null.
    /// </summary>
    public void ArmaStore(ViewStore vs)
    {
        coinsPerAd = vs.ad_coins;
        foreach (Coins c in vs.coins)
        {
            ControlButtons cb = Instantiate(coinsProduct, mainParent.transform).GetComponent<ControlButtons>();
            cb.product_id = c.product_id;
            cb.idCharacter = c.item_id;
            cb.idProduct = c.store_id;
            cb.amount = c.amount;
            // Only a consumable value of exactly 1 counts as consumable; any other number is
            // treated as non-consumable.
            cb.consumable = c.consumable == 1;
            Purchaser.instance.AddProduct(cb.idProduct, (c.consumable == 1));
            Cloud.instance.CargaImagen(cb.img_src, c.background_url);
        }
        if (vs.legendary_offer != null || vs.legendaries != null)
        {
            Transform t = Instantiate(legendaryContainer, mainParent.transform).transform;
            if (vs.legendary_offer != null)
            {
                foreach (LegendaryOffer l in vs.legendary_offer)
                {
                    ControlButtons cb = Instantiate(characterOffer, t).GetComponent<ControlButtons>();
                    cb.product_id = l.product_id;
                    cb.idCharacter = l.item_id;
                    Cloud.instance.CargaImagen(cb.img_src, l.background_url);
                    cb.idProduct = l.store_id;
                    cb.consumable = l.consumable == 1;
                    Purchaser.instance.AddProduct(cb.idProduct, (l.consumable == 1));
                    cb.amount = l.cost_money;
                    cb.prefabName = l.prefab_name;
                    cb.textureName = l.texture_name;
                    // Only offer prefabs fill life_time, so characterOffer must carry that text
                    // reference.
                    cb.life_time.text = l.remaining_time;
                    cb.urlBundle = l.android_url;
                }
            }
            if (vs.legendaries != null)
            {
                // Characters are parented to the first child of the container's first child, so
                // the charactersContainer prefab must keep that hierarchy.
                Transform tParent = Instantiate(charactersContainer, t).transform.GetChild(0).GetChild(0);

                foreach (LegendaryCharacter l in vs.legendaries)
                {
                    ControlButtons cb;
                    // An empty store_id means a coin-priced character, which is never registered
                    // with Purchaser. Otherwise the IAP prefab is used, and its store id is
                    // registered.
                    if (string.IsNullOrEmpty(l.store_id))
                    {
                        cb = Instantiate(character, tParent).GetComponent<ControlButtons>();
                    }
                    else
                    {
                        cb = Instantiate(characterIAP, tParent).GetComponent<ControlButtons>();
                        cb.idProduct = l.store_id;
                        Purchaser.instance.AddProduct(cb.idProduct, (l.consumable == 1));
                    }
                    cb.product_id = l.product_id;
                    cb.idCharacter = l.item_id;
                    Cloud.instance.CargaImagen(cb.img_src, l.background_url);
                    cb.consumable = l.consumable == 1;
                    // Characters take their price from cost_coins, whereas offers use cost_money.
                    cb.amount = l.cost_coins;
                    cb.prefabName = l.prefab_name;
                    cb.textureName = l.texture_name;
                    cb.urlBundle = l.android_url;
                }
            }
        }

        if (vs.rare_offer != null || vs.rares != null)
        {
            Transform t = Instantiate(rareContainer, mainParent.transform).transform;
            if (vs.rare_offer != null)
            {
                foreach (RareOffer r in vs.rare_offer)
                {
                    ControlButtons cb = Instantiate(characterOffer, t).GetComponent<ControlButtons>();
                    cb.product_id = r.product_id;
                    cb.idCharacter = r.item_id;
                    Cloud.instance.CargaImagen(cb.img_src, r.background_url);
                    cb.idProduct = r.store_id;
                    cb.consumable = r.consumable == 1;
                    Purchaser.instance.AddProduct(cb.idProduct, (r.consumable == 1));
                    cb.amount = r.cost_money;
                    cb.prefabName = r.prefab_name;
                    cb.textureName = r.texture_name;
                    cb.life_time.text = r.remaining_time;
                    cb.urlBundle = r.android_url;
                }
            }
            if (vs.rares != null)
            {
                Transform tParent = Instantiate(charactersContainer, t).transform.GetChild(0).GetChild(0);

                foreach (RareCharacter r in vs.rares)
                {
                    ControlButtons cb;
                    if (string.IsNullOrEmpty(r.store_id))
                    {
                        cb = Instantiate(character, tParent).GetComponent<ControlButtons>();
                    }
                    else
                    {
                        cb = Instantiate(characterIAP, tParent).GetComponent<ControlButtons>();
                        cb.idProduct = r.store_id;
                        Purchaser.instance.AddProduct(cb.idProduct, (r.consumable == 1));
                    }
                    cb.product_id = r.product_id;
                    cb.idCharacter = r.item_id;
                    Cloud.instance.CargaImagen(cb.img_src, r.background_url);
                    cb.consumable = r.consumable == 1;
                    cb.amount = r.cost_coins;
                    cb.prefabName = r.prefab_name;
                    cb.textureName = r.texture_name;
                    cb.urlBundle = r.android_url;
                }
            }
        }

        // Called once after every AddProduct call above, so Purchaser starts with the full product
        // list.
        Purchaser.instance.Starting();

    }
    #endregion

    /// <summary>
    /// Returns early while an ad is pending, so repeated taps open only one ad.
    /// </summary>
    public void ShowAd()
    {
        if (viendoAnuncio)
        {
            return;
        }
        viendoAnuncio = true;
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        Advertisement.Show(placementId, new ShowOptions
        {
            resultCallback = HandleShowResult
        });
    }

    /// <summary>
    /// Refreshes the main label from the saved total, which an ad reward may have raised while the
    /// coins canvas was showing.
    /// </summary>
    public void BackToMain()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        coinsMain.text = gm.userData.coinsAcumulated.ToString();
        cvCoins.SetActive(false);
        myCamera.GetComponent<ForceIphoneXStore>().OnDisableStore();
        cvMain.SetActive(true);
    }

    /// <summary>
    /// Unload(false) frees the bundle but leaves objects already loaded from it in place.
    /// </summary>
    void OnDestroy()
    {
        if (ab != null)
        {
            ab.Unload(false);
        }
    }

    void OnApplicationQuit()
    {
        if (ab != null)
        {
            ab.Unload(false);
        }
    }

    #region Change Character

    /// <summary>
    /// Replaces any previous preview head with the prefab named nameCharacter from ab, rotated to
    /// face the camera at double scale. The body's texture is copied from the new head so both
    /// match.
    /// </summary>
    public void ChangeCharacter(ViewCharacter vc)
    {
        cvJugadorNuevo.SetActive(true);
        this.vc = vc;
        if (head != null)
        {
            Destroy(head);
        }
        head = Instantiate(ab.LoadAsset<GameObject>(vc.nameCharacter), Vector3.zero, Quaternion.Euler(0f, 180f, 0f), parent);
        head.transform.localScale = new Vector3(2f, 2f, 2f);
        head.transform.localPosition = Vector3.zero;
        head.GetComponent<Animator>().SetTrigger("idleFront");
        body.GetComponent<Animator>().SetTrigger("idleFront");
        body.GetComponentInChildren<Renderer>().material.mainTexture = head.GetComponentInChildren<Renderer>().material.mainTexture;

        // The chained assignment gives both renderers the same texture; the shoe line below does
        // the same for its pair.
        curUniform.material.mainTexture = curUniform2.material.mainTexture = ab.LoadAsset<Texture>(vc.nameUniform);
        curShoes.material.mainTexture = curShoes2.material.mainTexture = ab.LoadAsset<Texture>(vc.nameUniform);

        cvMain.SetActive(false);
        cvCoins.SetActive(true);
        myCamera.GetComponent<ForceIphoneXStore>().OnEnableStore();
        // The camera is activated here, after its viewport has been narrowed by OnEnableStore.
        myCamera.gameObject.SetActive(true);
    }
    /// <summary>
    /// Reverses ChangeCharacter's canvas and camera changes, then unloads ab, so ab must be set
    /// again before the next preview.
    /// </summary>
    public void HideJugador()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        cvCoins.SetActive(false);
        myCamera.GetComponent<ForceIphoneXStore>().OnDisableStore();
        cvJugadorNuevo.SetActive(false);
        cvMain.SetActive(true);
        ab.Unload(false);
    }
    /// <summary>
    /// Saves vc.id as the head, uniform and shoes ids, persists the user data, and starts infinite
    /// mode through the loader before unloading the bundle.
    /// </summary>
    public void PlayWith()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.instance.userData.idHead = vc.id;
        GameManager.instance.userData.idUniform = vc.id;
        GameManager.instance.userData.idShoes = vc.id;
        PersistentUserData.SaveUserData(GameManager.instance.userData);
        GameManager.Instance.isInfinite = true;
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO];
        ScreenManager.instance.chargeLoading = true;
        ab.Unload(false);
    }
}
#endregion 
