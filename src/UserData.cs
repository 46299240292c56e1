/*
 * Holds the player's saved state, which PersistentUserData saves and loads. It covers owned
 * characters, equipment ids, coins, account and session ids, Facebook profile and Firebase token.
 * Every field is an auto-property, and ToString reports only the coin total and the first-launch
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UserData{
    /// <summary>
    /// No collection is created here, so characters, viewCoins, viewTransactions and fbFriends
    /// start null until something assigns them.
    /// </summary>
    public UserData() {}
	/// <summary>
	/// False on a new object. Starting treats false as a first launch and sets up the default
	/// character.
	/// </summary>
	public bool alreadyOpened {get;set;}
	public bool isLogged {get;set;}
	public int idHead { get; set; }
	public int idUniform { get; set; }
	public int idShoes { get; set; }
	public List<ViewCharacter> characters{get; set;}
	public int badge {get; set;}
	public string language {get;set;} //es-en
	public int coinsAcumulated {get;set;} //monedas acumuladas
	public List<ViewCoins> viewCoins {get;set;}
	public List<ViewTransaction> viewTransactions {get;set;}
	public int maxTime {get;set;}
	public int idCampaign {get;set;}
	public string fbUserid {get;set;}
	public string fbAccessToken {get;set;}
	public bool isFBLoggedIn {get;set;}
	public int mainId {get;set;}
	public string userToken {get;set;}

	//Facebook
	public string fbUserName {get;set;}
	public string fbLastName {get;set;}
	public string email {get;set;}
	public string gender {get;set;}
	public List<System.Object> fbFriends {get;set;}
	public string fbAppLinkURL {get;set;}
    public string tokenFirebase {get; set; }

	public override string ToString ()
	{
		return string.Format ("[UserData: coinsAcumulated={0}, alreadyOpened={1}]", coinsAcumulated, alreadyOpened);
	}
}
