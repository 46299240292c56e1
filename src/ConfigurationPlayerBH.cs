/*
 * Manages a character customiser. On start it reloads the saved user data, plays the idle
 * animation on the head and body, and starts one download coroutine for each saved character whose
 * id is above 0. Each finished download swaps the single held asset bundle and appends one head,
 * one uniform and one shoe entry to the option lists. The Next/Prev methods step a wrapping index
 * and apply the chosen prefab or texture. SaveConfig persists the chosen ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfigurationPlayerBH : MonoBehaviour
{
    /// <summary>
    /// Holds only the most recently loaded bundle; each download unloads the one before (keeping
    /// the assets taken from it) and replaces it, and Refresh reads assets from whatever it holds
    /// at that moment.
    /// </summary>
    private AssetBundle ab;

    public Transform parent;
    public GameObject curHead;
    public GameObject loading;
    public Renderer curBody;
    public Renderer curUniform;
    public Renderer curUniform2;
    public Renderer curShoes;
    public Renderer curShoes2;

    public Animator head;
    public Animator body;
    public List<Heads> heads;
    public List<Uniforms> uniforms;
    public List<Uniforms> shoes;

    /// <summary>
    /// These are indices into heads, uniforms and shoes. They start at 0, and the Next/Prev methods
    /// keep them between 0 and Count-1.
    /// </summary>
    private int curIndexHead;
    private int curIndexUniform;
    private int curIndexShoes;

    GameManager gm;

    private void Awake()
    {
        // This is cached in Awake so that Start, which runs later, can read gm.userData.
        gm = GameManager.Instance;
    }

    void Start()
    {
        // The in-memory user data is replaced with the stored copy before the saved character list
        // is read.
        gm.userData = PersistentUserData.LoadUserData();

        head.SetTrigger("idleFront");
        body.SetTrigger("idleFront");

        foreach (var item in gm.userData.characters)
        {
            if (item.id > 0)
            {
                StartCoroutine(InstantiateObject(item));
            }
        }
    }

    /// <summary>
    /// The old head instance is destroyed and the new prefab is spawned under parent, scaled 2x and
    /// turned 180° about Y. The head Animator is then rebound, so later triggers reach the new
    /// instance. The body takes the texture of the first Renderer found in the new head.
    /// </summary>
    void ChangeHead()
    {
        Destroy(curHead);
        curHead = Instantiate(heads[curIndexHead].head, new Vector3(0, -1f, 0), Quaternion.Euler(0, 180, 0), parent);
        curHead.transform.localScale = new Vector3(2f, 2f, 2f);
        head = curHead.GetComponent<Animator>();
        head.SetTrigger("idleFront");
        curBody.material.mainTexture = curHead.GetComponentInChildren<Renderer>().material.mainTexture;
    }

    void ChangeUniform()
    {
        curUniform.material.mainTexture = uniforms[curIndexUniform].uniform;
    }
    void ChangeShoes()
    {
        curShoes.material.mainTexture = shoes[curIndexUniform].uniform;
    }
   
    /// <summary>
    /// The lists must be non-empty. For example, with 3 heads, index 2 becomes 3 and wraps to 0.
    /// </summary>
    public void NextHead()
    {
        curIndexHead++;
        if (curIndexHead >= heads.Count)
        {
            curIndexHead = 0;
        }
        ChangeHead();
    }
    /// <summary>
    /// Going back from index 0 gives -1, which wraps to Count-1.
    /// </summary>
    public void PrevHead()
    {
        curIndexHead--;
        if (curIndexHead < 0)
        {
            curIndexHead = heads.Count - 1;
        }
        ChangeHead();
    }
    public void NextUniform()
    {
        curIndexUniform++;
        if (curIndexUniform >= uniforms.Count)
        {
            curIndexUniform = 0;
        }
        // The chained assignment gives both uniform renderers the same texture.
        curUniform.material.mainTexture = curUniform2.material.mainTexture = uniforms[curIndexUniform].uniform;
    }
    public void PrevUniform()
    {
        curIndexUniform--;
        if (curIndexUniform < 0)
        {
            curIndexUniform = uniforms.Count - 1;
        }
        curUniform.material.mainTexture = curUniform2.material.mainTexture = uniforms[curIndexUniform].uniform;
    }
    public void NextShoe()
    {
        curIndexShoes++;
        if (curIndexShoes >= shoes.Count)
        {
            curIndexShoes = 0;
        }
        curShoes.material.mainTexture = curShoes2.material.mainTexture = shoes[curIndexShoes].uniform;
    }
    public void PrevShoe()
    {
        curIndexShoes--;
        if (curIndexShoes < 0)
        {
            curIndexShoes = shoes.Count - 1;
        }
        curShoes.material.mainTexture = curShoes2.material.mainTexture = shoes[curIndexShoes].uniform;
    }

    /// <summary>
    /// This reads from whatever bundle ab holds, so it must run after ab is assigned. Entries are
    /// appended in the order downloads finish, so list positions follow completion order rather
    /// than id.
    /// </summary>
    public void Refresh(ViewCharacter vc)
    {
        heads.Add(new Heads(vc.id, ab.LoadAsset<GameObject>(vc.nameCharacter)));
        uniforms.Add(new Uniforms(vc.id, ab.LoadAsset<Texture>(vc.nameUniform)));
        shoes.Add(new Uniforms(vc.id, ab.LoadAsset<Texture>(vc.nameUniform)));
    }

    /// <summary>
    /// Ids are saved rather than list indices, because list order depends on download order.
    /// </summary>
    public void SaveConfig()
    {
        GameManager.instance.userData.idHead = heads[curIndexHead].id;
        GameManager.instance.userData.idUniform = uniforms[curIndexUniform].id;
        GameManager.instance.userData.idShoes = shoes[curIndexShoes].id;
        PersistentUserData.SaveUserData(GameManager.instance.userData);
    }

    /// <summary>
    /// With no bundle held, this builds a character entry with id 1, adds it to the saved list
    /// (creating the list if null), saves, and downloads it. Otherwise it unloads the bundle,
    /// keeping loaded assets, and asks ScreenManager to load the feed scene.
    /// </summary>
    public void DownloadMessi()
    {
        if (ab == null)
        {
           
            ViewCharacter zombie = new ViewCharacter();
            zombie.id = 1;
            zombie.nameCharacter = "Zombie";
            zombie.nameUniform = "Zombie_Uniform";
            zombie.url = "https://cdn.example/bundles/asset-bundles/android/characters/zombie03";
            if (gm.userData.characters == null)
            {
                gm.userData.characters = new List<ViewCharacter>();
            }
            GameManager.instance.userData.characters.Add(zombie);
            PersistentUserData.SaveUserData(gm.userData);
            StartCoroutine(InstantiateObject(zombie));
        }
        else
        {
            ab.Unload(false);
            Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.FEED];
            Singleton<ScreenManager>.instance.chargeLoading = true;
        }
    }
    /// <summary>
    /// Caching must be ready before LoadFromCacheOrDownload can be used. Version 0 reuses a cached
    /// copy for the same URL. On error the spinner is hidden and ab and the lists stay unchanged.
    /// </summary>
    IEnumerator InstantiateObject(ViewCharacter vc)
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        loading.SetActive(true);
        WWW www = WWW.LoadFromCacheOrDownload(vc.url, 0);

        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            loading.SetActive(false);
            yield break;
        }
        // Unload(false) frees the previous bundle but keeps the heads and textures already taken
        // from it.
        if (ab != null) ab.Unload(false);
        ab = www.assetBundle;
        Refresh(vc);
        loading.SetActive(false);
    }

    /// <summary>
    /// The held bundle is released when this object goes away; assets already loaded are kept.
    /// </summary>
    private void OnDestroy()
    {
        if (ab != null)
        {
            ab.Unload(false);
        }
    }
    private void OnApplicationQuit()
    {
        if (ab != null)
        {
            ab.Unload(false);
        }
    }
}
