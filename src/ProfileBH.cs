/*
 * Shows a player profile and manages the 3D character shown on it. When gm.idCurrentUser is 0, the
 * own-profile path runs. It seeds the head, uniform and shoe dictionaries with a default entry
 * under id 0, downloads an asset bundle for each owned character, and requests the profile for
 * userData.mainId. Any other value requests that user's profile and shows the challenge button.
 * Each download goes into the shared field ab, Refresh copies its assets into the dictionaries
 * keyed by character id, and ChangeCharacter swaps the displayed head and textures by that id.
 * ArmaProfile fills the screen from a ViewProfile and starts downloads for characters the user
 * does not yet hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using System.Linq;

public class ProfileBH : Singleton<ProfileBH> {

	public Sprite[] typeCharacters;
	public Image typeCharacterImage;
	public GameObject cvCharacterDesc, ajusteApuesta, containerWorld, containerFriends;
	public Image profileImage;
	public Transform charactersParent, copasParent;
	public GameObject character, copa, perfilUser,buttonChallenge;

	public TextMeshProUGUI nombreJugador, descripcion, ganadas, perdidas, monedas,puesto,userName;
	public Sprite[] badges;
	public Image badge;

	public Transform parent, positionProfile, positionVistacharacter;

	public Renderer curUniform, curUniform2, curShoes, curShoes2;
	public GameObject body, head;
	/// <summary>
	/// Only ab is assigned in this class. It is replaced on every download, and UnloadAssets
	/// releases whichever of the four bundles are non-null.
	/// </summary>
	AssetBundle abHead, abUniform, abShoes, ab;
	public GameObject generico;
	public Texture defaultTexture;

	/// <summary>
	/// These are keyed by character id. Key 0 holds the generic head and the default texture, and
	/// every other key is added by Refresh. Dictionary.Add throws ArgumentException if the same id
	/// is added twice.
	/// </summary>
	public Dictionary<int,Heads> heads;
	public Dictionary<int,Uniforms> uniforms;
	public Dictionary<int,Uniforms> shoes;

	public string urlShareImage;
	GameManager gm;
	/// <summary>
	/// Caches the GameManager in Awake so that Start and ArmaProfile can read it without looking it
	/// up again.
	/// </summary>
	void Awake () {
		gm = GameManager.instance;
	}
	void Start () {
		print(gm.idCurrentUser);
		// A value of 0 takes the own-profile path: the user's panel is shown, the owned characters
		// are loaded and the profile for userData.mainId is requested.
		if (gm.idCurrentUser == 0) {
			buttonChallenge.SetActive(false);
			perfilUser.SetActive(true);
			head.GetComponent<Animator>().SetTrigger("idleFront");
			body.GetComponent<Animator>().SetTrigger("idleFront");
			heads = new Dictionary<int, Heads> ();
			uniforms = new Dictionary<int, Uniforms> ();
			shoes = new Dictionary<int, Uniforms> ();
			// Seeding id 0 lets ChangeCharacter(0) show the generic head and default textures
			// before any bundle has arrived.
			heads.Add (0, new Heads (0, generico));
			uniforms.Add (0, new Uniforms (0, defaultTexture));
			shoes.Add (0, new Uniforms (0, defaultTexture));
			foreach (ViewCharacter vc in gm.userData.characters) {
				// Id 0 is skipped because its entry was already seeded above with the generic
				// assets. Each other id starts its own download coroutine.
				if(vc.id > 0)
					StartCoroutine(InstantiateObject(vc));
			}
			Cloud.instance.Profile(gm.userData.mainId);
		} else {
			perfilUser.SetActive(false);
			buttonChallenge.SetActive(true);
			Cloud.instance.Profile(gm.idCurrentUser);
		}
	}

	/// <summary>
	/// Waits until the cache system is ready, then loads the bundle at vc.url with version 0. With
	/// the same url and version, a cached copy is reused. On an error the coroutine logs and stops
	/// early, and the preloader then stays up until the timeout hides it. On success the assets go
	/// into the dictionaries, and the character is displayed only if it is the saved head.
	/// </summary>
	IEnumerator InstantiateObject(ViewCharacter vc)
	{
		while(!Caching.ready)
		{
			yield return null;
		}
		MNP.ShowPreloader("LoadingCharacters", "Wait while characters are downloaded");
		// This fallback hides the preloader after 3 seconds even when the download is still
		// running or has failed.
		Invoke("OnPreloaderTimeOut", 3);
		WWW www = WWW.LoadFromCacheOrDownload(vc.url,0);
		
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			yield break;
		}
		// Unload(false) releases the previous bundle but keeps the prefabs and textures already
		// loaded from it. The dictionary entries therefore stay valid.
		UnloadAssets(false);
		ab = www.assetBundle;
		Refresh(vc);
		if(vc.id == gm.userData.idHead)
		{
			ChangeCharacter(vc.id);
		}
		MNP.HidePreloader();
	}
	void OnPreloaderTimeOut()
	{
		MNP.HidePreloader();
	}
	/// <summary>
	/// Requires ab to hold the bundle for vc. The prefab is loaded by vc.nameCharacter and the
	/// textures by vc.nameUniform. A null asset is stored if a name is not found in the bundle.
	/// </summary>
	public void Refresh(ViewCharacter vc)
	{
		print(vc.id);
		heads.Add (vc.id, new Heads (vc.id,  ab.LoadAsset<GameObject> (vc.nameCharacter)));
		uniforms.Add(vc.id, new Uniforms (vc.id, ab.LoadAsset<Texture> (vc.nameUniform)));
		shoes.Add (vc.id, new Uniforms (vc.id, ab.LoadAsset<Texture> (vc.nameUniform)));
	}
	/// <summary>
	/// Throws KeyNotFoundException if curIndex has no entry. For example, ChangeCharacter(0) shows
	/// the generic head with the default textures and saves 0 as the head, uniform and shoe ids.
	/// The new head is created under parent, turned 180 degrees about Y, scaled by 2 and placed at
	/// the local origin.
	/// </summary>
	public void ChangeCharacter(int curIndex)
	{
		print(curIndex);
		Destroy (head);
		head = Instantiate (heads[curIndex].head, Vector3.zero, Quaternion.Euler(0, 180, 0), parent);
		head.transform.localScale = new Vector3(2,2,2);
		head.transform.localPosition = Vector3.zero;
		head.GetComponent<Animator>().SetTrigger("idleFront");
		body.GetComponent<Animator>().SetTrigger("idleFront");
		// The body takes the texture from the new head's renderer so that head and body match.
		body.GetComponentInChildren<Renderer>().material.mainTexture = head.GetComponentInChildren<Renderer>().material.mainTexture;
		curUniform.material.mainTexture = curUniform2.material.mainTexture = uniforms [curIndex].uniform;
		curShoes.material.mainTexture = curShoes2.material.mainTexture = shoes[curIndex].uniform;
		// The ids are saved to disk right away, so the chosen character is restored as idHead on
		// the next run.
		GameManager.instance.userData.idHead = heads [curIndex].id;
		GameManager.instance.userData.idUniform = uniforms [curIndex].id;
		GameManager.instance.userData.idShoes = shoes [curIndex].id;
		PersistentUserData.SaveUserData( GameManager.instance.userData );
	}
	public void SharePersonaje()
	{
		FBManager.Instance.Share(urlShareImage);
	}
	public void BackToProfile()
	{
		cvCharacterDesc.SetActive(false);
		// Moves the character holder back to the local position of the positionProfile marker.
		parent.localPosition = positionProfile.localPosition;
	}
	public void ArmaProfile(ViewProfile vp)
	{
		ganadas.text = vp.wins + " Won";
		perdidas.text = vp.losses + " Lost";
		monedas.text = vp.coins.ToString();
		puesto.text = vp.ranking_position.ToString();
		userName.text = vp.player_name;
		// badge_id is 1-based: a value of 3 selects badges[2], and 0 hides the badge image.
		badge.sprite = vp.badge_id>0?badges[vp.badge_id-1]:null;
		badge.gameObject.SetActive(vp.badge_id>0);
		Cloud.instance.CargaImagen(profileImage, vp.img_src);
		// isProfileFriend selects which challenge container is visible. ChallengeProfile later
		// reads whichever one is active.
		if(gm.isProfileFriend)
		{
			containerFriends.SetActive(true);
			containerWorld.SetActive(false);
		}else
		{
			containerFriends.SetActive(false);
			containerWorld.SetActive(true);
		}
		foreach (Character charac in vp.characters)
		{
			Image instanceCharacter = Instantiate(character, charactersParent).GetComponent<Image>();
			instanceCharacter.gameObject.GetComponent<DataCharacter> ().character = charac;
			Cloud.instance.CargaImagen(instanceCharacter, charac.img_src);
			// Only on the own profile, any character whose head_id matches no entry in
			// userData.characters is added, saved and downloaded. It is then registered in the
			// dictionaries when the download completes.
			if(gm.idCurrentUser == 0 && gm.userData.characters.Where(mycharact => mycharact.id == charac.head_id).Count() == 0)
			{
				ViewCharacter vc = new ViewCharacter();
				vc.id = charac.head_id;
				vc.nameCharacter = charac.prefab_name;
				vc.nameUniform = charac.texture_name;
				vc.url = charac.android_url;
				gm.userData.characters.Add(vc);
				PersistentUserData.SaveUserData( gm.userData );
				StartCoroutine(InstantiateObject (vc));
			}
		}
		// Creates one cup image under copasParent for each event.
		foreach (Copas cop in vp.events)
		{
			Image instanceCopa = Instantiate(copa, copasParent).GetComponent<Image>();
			Cloud.instance.CargaImagen(instanceCopa, cop.cup_img);
		}
	}
	/// <summary>
	/// Creates a ControlButtons targeting the viewed user and makes it the current control. It then
	/// opens the bet panel with cleared distractors and points AjusteaPuesta at the input field and
	/// slider of the visible container. If neither container is active, those references are left
	/// as they were.
	/// </summary>
	public void ChallengeProfile()
	{
		AudioController.Play (Settings.listAudios[AUDIOS.BOTON]);
		ControlButtons cb = new ControlButtons ();
		cb.user_id = gm.idCurrentUser;
		GameManager.Instance.currentControl = cb;
		ajusteApuesta.SetActive(true);
		AjusteaPuesta.instance.challenge.distractores.Clear ();
		if (containerWorld.activeSelf) {
			containerWorld.GetComponent<AjusteMundial> ().SetDistractors ();
			// Transform.Find matches these exact child names and returns null if a child is
			// renamed, which would make the GetComponent call throw.
			AjusteaPuesta.instance.inputText = containerWorld.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
			AjusteaPuesta.instance.sliderBet = containerWorld.transform.Find ("Slider").GetComponent<Slider> ();
		} else if (containerFriends.activeSelf) {
			containerFriends.GetComponent<AjusteMundial> ().SetDistractors ();
			AjusteaPuesta.instance.inputText = containerFriends.transform.Find("TextMeshPro - InputField").GetComponent<TMP_InputField>();
			AjusteaPuesta.instance.sliderBet = containerFriends.transform.Find ("Slider").GetComponent<Slider> ();
		}
		// OnEnable is called directly after the input field and slider are assigned, because
		// activating the panel above happened before those assignments.
		ajusteApuesta.GetComponent<AjusteaPuesta>().OnEnable();
	}

	/// <summary>
	/// Passing false keeps objects already loaded from the bundles. Passing true would also destroy
	/// the heads and textures held in the dictionaries.
	/// </summary>
	public void UnloadAssets(bool unloadAllLoadedObjects)
	{
		if(abHead != null){
			abHead.Unload(unloadAllLoadedObjects);
		}
		if(abUniform != null){
			abUniform.Unload(unloadAllLoadedObjects);
		}
		if(abShoes != null){
			abShoes.Unload(unloadAllLoadedObjects);
		}
		if(ab != null){
			ab.Unload(unloadAllLoadedObjects);
		}
	}
	/// <summary>
	/// Releases the bundle when the screen closes and again on quit, with loaded objects kept.
	/// </summary>
	void OnDestroy()
	{
		UnloadAssets(false);
	}
	void OnApplicationQuit()
	{
		UnloadAssets(false);
	}
}
/// <summary>
/// Pairs a character id with its head prefab.
/// </summary>
[Serializable]
public class Heads
{
	public int id;
	public GameObject head;
	public Heads (int id, GameObject head){
		this.id = id;
		this.head = head;
	}
}
/// <summary>
/// Pairs an id with a texture. The class is used for both the uniforms and the shoes dictionaries.
/// </summary>
[Serializable]
public class Uniforms
{
	public int id;
	public Texture uniform;
	public Uniforms (int id, Texture uniform){
		this.id = id;
		this.uniform = uniform;
	}
}
