/*
 * Builds the ranking screen with its world, friends and arcade tabs. Start shows the coin balance
 * and profile image, then requests the ranking for userData.mainId. Each Button method switches
 * the tab indicators and scroll views. Each ArmaRanking method creates one row per entry in its
 * tab's scroll view, using the marker prefab for the player's own entry, and ArmaRegistro fills
 * each row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class RankingBH : Singleton<RankingBH> {

	public GameObject ajusteApuesta, containerWorld, containerFriends;
	public GameObject friendsOn, friendsOff, worldOn, worldOff, arcadeOn, arcadeOff;
	public GameObject svWorld, svFriends, svArcade;
	public GameObject puesto, marker, puestoArcade, markerArcade;
	public TextMeshProUGUI coins;
	public Image profileImage;
	GameManager gm;
	void Awake()
	{
		gm = GameManager.Instance;
	}
	// Use this for initialization
	void Start () {
		coins.text = GameManager.Instance.userData.coinsAcumulated.ToString();
		FBManager.Instance.loadImgUser(profileImage);
		Cloud.instance.DownLoadRanking(gm.userData.mainId);
	}

	/// <summary>
	/// Only the friends indicator and scroll view are shown, and the friends challenge container
	/// replaces the world one.
	/// </summary>
	public void ButtonFriends()
	{
		friendsOn.SetActive (true);
		worldOn.SetActive (false);
		arcadeOn.SetActive (false);
		friendsOff.SetActive (false);
		worldOff.SetActive (true);
		arcadeOff.SetActive (true);
		svFriends.SetActive (true);
		svWorld.SetActive (false);
		svArcade.SetActive (false);
		containerWorld.SetActive (false);
		containerFriends.SetActive (true);
	}
	public void ButtonWorld()
	{
		friendsOn.SetActive (false);
		worldOn.SetActive (true);
		arcadeOn.SetActive (false);
		friendsOff.SetActive (true);
		worldOff.SetActive (false);
		arcadeOff.SetActive (true);
		svWorld.SetActive (true);
		svFriends.SetActive (false);
		svArcade.SetActive (false);
		containerWorld.SetActive (true);
		containerFriends.SetActive (false);
	}
	/// <summary>
	/// Unlike the other tabs, this leaves containerWorld and containerFriends as they were.
	/// </summary>
	public void ButtonArcade()
	{
		friendsOn.SetActive (false);
		worldOn.SetActive (false);
		arcadeOn.SetActive (true);
		friendsOff.SetActive (true);
		worldOff.SetActive (true);
		arcadeOff.SetActive (false);
		svArcade.SetActive (true);
		svWorld.SetActive (false);
		svFriends.SetActive (false);
	}
	/// <summary>
	/// Rows are appended under Viewport/Content, and existing rows are not removed here. An entry
	/// with is_me uses the marker prefab so the player's own row stands out.
	/// </summary>
	public void ArmaRankingWorld(ViewRanking vc)
	{
		foreach (InfoRanking card in vc.info)
		{
			ControlButtons storeItem;
			if(card.is_me){
				storeItem= Instantiate(marker, svWorld.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}else{
				storeItem= Instantiate(puesto, svWorld.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}
			ArmaRegistro(storeItem, card);
		}
	}
	public void ArmaRankingFriends(ViewRanking vc)
	{
		foreach (InfoRanking card in vc.info)
		{
			ControlButtons storeItem;
			if(card.is_me){
				storeItem= Instantiate(marker, svFriends.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}else{
				storeItem= Instantiate(puesto, svFriends.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}
			ArmaRegistro(storeItem, card);
		}
	}
	public void ArmaRankingArcade(ViewRanking vc)
	{
		foreach (InfoRanking card in vc.info)
		{
			ControlButtons storeItem;
			if(card.is_me){
				storeItem= Instantiate(markerArcade, svArcade.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}else{
				storeItem= Instantiate(puestoArcade, svArcade.transform.Find("Viewport/Content")).GetComponent<ControlButtons>();
			}
			ArmaRegistro(storeItem, card);
		}
	}
	/// <summary>
	/// A last_position_dif of 0 or more picks rankingArrow[0], and a negative value such as -2
	/// picks rankingArrow[1]. badge_id is 1-based, and 0 hides the badge. The hours text is
	/// replaced only when non-empty, otherwise the prefab's text remains.
	/// </summary>
	void ArmaRegistro(ControlButtons storeItem,InfoRanking card)
	{
		storeItem.cName.text = card.name;
		storeItem.coins.text = card.coins.ToString();
		storeItem.amount = card.coins;
		storeItem.transit_coins = card.transit_coins;
		storeItem.position.text = card.position.ToString();
		storeItem.last_position_dif.text = card.last_position_dif.ToString();
		storeItem.arrow.sprite = card.last_position_dif>=0?storeItem.rankingArrow[0]:storeItem.rankingArrow[1];

		storeItem.badge_id = card.badge_id;
		storeItem.badge.sprite = storeItem.badge_id>0?storeItem.rankingBadge[storeItem.badge_id-1]:null;
		storeItem.badge.gameObject.SetActive(storeItem.badge_id>0);
		storeItem.user_id = card.user_id;
		if(!string.IsNullOrEmpty(card.hours))
		{
			storeItem.hours.text = card.hours;
		}
		Cloud.instance.CargaImagen(storeItem.img_src,card.img_src);
	}

	/// <summary>
	/// Stops any coroutines this component started when the screen is destroyed.
	/// </summary>
	void OnDestroy()
	{
		StopAllCoroutines();	
	}
}
