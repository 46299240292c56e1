/*
 * Loads saved user data and starts Facebook and ads in Awake. Start registers for Firebase tokens,
 * marks a known user online and plays the splash video. On a first launch a default character and
 * zero coins are saved before the main scene loads. Later launches hand the feed scene to
 * ScreenManager instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class Starting : MonoBehaviour {

	GameManager gm;
	string gameId = "YOUR_UNITY_ADS_GAME_ID";

	void Awake () {
        gm = GameManager.Instance;
		gm.userData = PersistentUserData.LoadUserData ();
        FBManager.Instance.InitFB();

        if (Advertisement.isSupported)
            Advertisement.Initialize (gameId);
	}

	void Start () {
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
		// Only a positive mainId triggers the pending coin pass and the online status call.
		if (gm.userData.mainId > 0){
			gm.RecorreTransaccionesCoinsPendientes ();
			Singleton<Cloud>.instance.SetStatus ((int)STATUS.ONLINE, gm.userData.mainId);
		}

		StartCoroutine (PlayVideoCoroutine());
	}

	void DefaultCharacter(){
		//agregar uniforme default
		gm.userData.characters = new System.Collections.Generic.List<ViewCharacter> ();
		ViewCharacter vc = new ViewCharacter ();
		vc.id = 0;
		vc.nameCharacter = "Generico";
		vc.nameUniform = "clothes";
		vc.url = "n/a";

		gm.userData.characters.Add (vc);
	}

	IEnumerator PlayVideoCoroutine () {

		Handheld.PlayFullScreenMovie ("Splash_IXRONIX_Purple.mp4", Color.black,
			FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);

		if (!gm.userData.alreadyOpened) {
			yield return new WaitForEndOfFrame ();
			DefaultCharacter();
			gm.userData.coinsAcumulated = 0;
			PersistentUserData.SaveUserData (gm.userData);

			SceneManager.LoadScene (Settings.listLevels [SCENES.MAIN]);

		} else {
			// No scene is loaded here; ScreenManager only receives the target name and the
			// chargeLoading flag.
			Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.FEED];
			Singleton<ScreenManager>.instance.chargeLoading = true;
		}
	}

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        // Each new token overwrites the stored one and is saved at once.
        gm.userData.tokenFirebase = token.Token;
        PersistentUserData.SaveUserData(gm.userData);
    }
}
