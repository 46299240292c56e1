/*
 * Runs the event screens. Start shows the coin total, then asks Cloud either for one event's
 * detail and challenge list or for the event list. The public Arma methods turn view data into
 * team rows, each a ControlButtons carrying its team, event id and fee. The join flow reads
 * gm.currentControl: JoinTeam fills the confirmation dialog and builds viewCharacter from the
 * team's first item, ConfirmJoinTeam sends the registration, and PersonajeObtenido stores that
 * character, so it must follow JoinTeam. team_name, set by ArmaEvents, hides the Join button on
 * the matching team row.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventBH:Singleton<EventBH>{

	public GameObject content;
	public GameObject copa;
	public GameObject chooseEvent;
	public GameObject chooseTeamScreenarrow;
	public GameObject chooseTeamScreen;
	public GameObject challengeCountryScreen;
	public GameObject fullJoinList;
	public GameObject dialogConfirmJoin;
	public GameObject challengeScreen;
	public GameObject team;
	public GameObject teamChallenge;
	public GameObject teamCompacto;
	public GameObject puestoChallenge;
	public  Transform parentCompacto;
	public  Transform parentTeamSubscription;
	public  Transform parentTeamChallenge;
	public Image charThumnail;
	public Image teamLogo;
	public TextMeshProUGUI teamName;
	public TextMeshProUGUI charDescription;
	public TextMeshProUGUI priceText;
	public GameObject ajusteApuesta;
	public GameObject containerMundial;
	public TextMeshProUGUI coins;
	public TextMeshProUGUI time;

	/// <summary>
	/// Built by JoinTeam and read by PersonajeObtenido and InstantiateObject; it stays null until
	/// JoinTeam has run.
	/// </summary>
	ViewCharacter viewCharacter;
	/// <summary>
	/// Set only by ArmaEvents when exactly one event is listed. ArmaRegistroFull hides Join on rows
	/// with this name; while it is null no row is hidden.
	/// </summary>
	string team_name;

	GameManager gm;

	void Awake ()
	{
		gm = GameManager.Instance;
	}

	// Use this for initialization
	void Start ()
	{
		coins.text = gm.userData.coinsAcumulated.ToString ();

		// Detail is fetched only when hasEvent is false and the held event id is positive. An id
		// of 0 or less, or hasEvent being true, falls back to downloading the whole event list.
		if (!gm.hasEvent && gm.currentControl.event_id > 0) {
			Singleton<Cloud>.instance.DownloadEventDetail (gm.currentControl.event_id);
			Singleton<Cloud> .instance.DownloadEventDetailChallenge(gm.currentControl.event_id);
		} else {
			Singleton<Cloud>.instance.DownloadEvents ();
		}
	}

	void TweensStars ()
	{
		// Moves content and the cup up and shrinks the cup to 0.7, all in local space, each over 2
		// seconds after a 1 second delay, so the three tweens run side by side.
		iTween.MoveTo (content, iTween.Hash ("y", 192, "islocal", true, "delay", 1, "time",
			2, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.MoveTo (copa, iTween.Hash ("y", 740, "islocal", true, "delay", 1, "time", 2,  "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo (copa, iTween.Hash ("x", 0.7, "y", 0.7, "islocal", true, "delay", 1, "time",
			2, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void ArmaEvents (ViewEvents viewEvents)
	{
		// Only a list of exactly one event switches to the country challenge screen; zero or
		// several events leave the screens as they are. The name is stored before the challenge
		// download, so rows that ArmaRegistroFull builds after this can compare against it.
		if (viewEvents.events.Count == 1) {
			chooseTeamScreenarrow.SetActive (false);
			challengeCountryScreen.SetActive (true);
			team_name = viewEvents.events [0].team.team_name;
			Singleton<Cloud>.instance.DownloadEventDetailChallenge (viewEvents.events [0].event_id);
		}
	}

	public void ArmaEventDetail (ViewEventDetail viewEventDetail)
	{
		chooseEvent.SetActive (false);
		// The first four teams, or as many as there are, go in the compact list. The same teams are
		// then listed again in full below.
		for (int i = 0; i < 4 && i < viewEventDetail.teams.Count; i++) {
			Team team = viewEventDetail.teams[i];
			// The ControlButtons on the new prefab copy keeps the fee and event id for this row
			// next to its team.
			ControlButtons storeItem = Instantiate (teamCompacto, parentCompacto).GetComponent<ControlButtons> ();
			storeItem.feeEvent = viewEventDetail.fee;
			storeItem.event_id = viewEventDetail.event_id;

			ArmaRegistroFirst4 (storeItem, team);
		}
			
		// Every team, the first four included, also gets a full row with position and coins.
		foreach (Team card in viewEventDetail.teams) {
			ControlButtons storeItem = Instantiate (team,parentTeamSubscription).GetComponent<ControlButtons> ();
			storeItem.feeEvent = viewEventDetail.fee;
			storeItem.event_id = viewEventDetail.event_id;
			ArmaRegistroFull (storeItem, card);
		}

		TweensStars ();
	}

	public void ArmaEventDetailChallenge (ViewEventDetail viewEventDetail)
	{
		foreach (Team card in viewEventDetail.teams) {
			ControlButtons storeItem = Instantiate (teamChallenge,parentTeamChallenge).GetComponent<ControlButtons> ();
			storeItem.event_id = viewEventDetail.event_id;
			// Set on every pass to the same value; with an empty team list the label is not
			// touched at all.
			time.text = viewEventDetail.time;
			ArmaRegistroFull (storeItem, card);
		}
	}

	void ArmaRegistroFirst4 (ControlButtons storeItem, Team card)
	{
		storeItem.team = card;
		storeItem.teamName.text = card.team_name;
		storeItem.playerCount.text = card.player_count.ToString ();
		Singleton<Cloud>.instance.CargaImagen (storeItem.img_src, card.team_logo);
	}

	void ArmaRegistroFull (ControlButtons storeItem, Team card)
	{
		storeItem.team = card;
		// A null or empty team_name matches no row, so Join stays visible on all of them.
		if (!string.IsNullOrEmpty (team_name) && team_name == card.team_name){
			// Transform.Find with a plain name looks only among direct children, so the prefab
			// needs a child named Join right under its root.
			storeItem.transform.Find ("Join").gameObject.SetActive (false);
		}
		storeItem.teamName.text = card.team_name;
		storeItem.playerCount.text = card.player_count.ToString ();
		storeItem.teamPosition.text = card.position.ToString ();
		storeItem.teamCoins.text = card.coins.ToString ();
		Singleton<Cloud>.instance.CargaImagen (storeItem.img_src, card.team_logo);
	}

	public void FullJoinList(){
		fullJoinList.SetActive (true);
	}

	public void CloseFullJoinList(){
		fullJoinList.SetActive (false);
	}

	public void JoinTeam(){
		// Everything shown comes from items[0], so the selected team needs at least one item.
		Singleton<Cloud>.instance.CargaImagen (charThumnail, gm.currentControl.team.items[0].thumbnail);
		viewCharacter = new ViewCharacter ();
		viewCharacter.id = gm.currentControl.team.items [0].id;
		viewCharacter.nameCharacter = gm.currentControl.team.items [0].prefab_name;
		viewCharacter.nameUniform = gm.currentControl.team.items [0].texture_name;
		viewCharacter.url = gm.currentControl.team.items [0].android_url;
		// Reuses the sprite already on the selected row's image instead of loading the logo again.
		teamLogo.sprite = gm.currentControl.img_src.sprite;
		teamName.text = gm.currentControl.team.team_name;
		charDescription.text = gm.currentControl.team.items[0].description;
		priceText.text = gm.currentControl.feeEvent.ToString ();
		dialogConfirmJoin.SetActive (true);
	}

	public void CloseJoinTeam(){
		dialogConfirmJoin.SetActive (false);
	}

	public void ConfirmJoinTeam(){
		// Only sends the request; the dialog and screens are left as they are here.
		Singleton<Cloud>.instance.EventRegistration (gm.currentControl.event_id, gm.currentControl.team.team_id);
	}

	public void BackToChallengeCountry(){
		challengeScreen.SetActive (false);
	}

	public void PersonajeObtenido(){
		// Rows are matched by the displayed team name text; only the first match loses its Join
		// button.
		foreach (ControlButtons container in parentTeamChallenge.GetComponentsInChildren<ControlButtons>()) {
			if (container.teamName.text == gm.currentControl.teamName.text) {
				container.transform.Find ("Join").gameObject.SetActive (false);
				break;
			}
		}
		fullJoinList.SetActive (false);
		chooseTeamScreenarrow.SetActive (false);
		chooseTeamScreen.SetActive (false);
		challengeCountryScreen.SetActive (true);
		dialogConfirmJoin.SetActive (false);
		// The character is added and saved first; then head, uniform and shoes all take that
		// character's id and the data is saved a second time.
		GameManager.instance.userData.characters.Add (viewCharacter);
		PersistentUserData.SaveUserData (GameManager.instance.userData);

		GameManager.instance.userData.idHead = viewCharacter.id;
		GameManager.instance.userData.idUniform = viewCharacter.id;
		GameManager.instance.userData.idShoes = viewCharacter.id;
		PersistentUserData.SaveUserData (GameManager.instance.userData);

		StartCoroutine (InstantiateObject (viewCharacter));
	}

	void OnPreloaderTimeOut(){
		MNP.HidePreloader ();
	}

	IEnumerator InstantiateObject(ViewCharacter vc){
		// Waits, one frame at a time, until the cache system is ready before
		// LoadFromCacheOrDownload is used.
		while (!Caching.ready){
			yield return null;
		}

		MNP.ShowPreloader("Loading Character", "Wait while character are downloaded");
		// If the download runs past 5 seconds the timeout hides the preloader. It is hidden again
		// at the end either way.
		Invoke ("OnPreloaderTimeOut", 5.0f);
		// Version 0 is the cache version, so a bundle already cached for this URL at version 0 is
		// reused instead of downloaded again.
		var www = WWW.LoadFromCacheOrDownload(vc.url, 0);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)){
			print(www.error);
			yield return null;
		} else {
			// Unload(false) releases the bundle but keeps any assets already loaded from it. The
			// bundle is not used here; the download stays in the cache.
			www.assetBundle.Unload (false);
		}
		MNP.HidePreloader ();
	}
}
