/*
 * Turns menu button presses into scene changes. Most methods play the button sound, write a target
 * scene name into ScreenManager.instance.sceneName and then set chargeLoading, so ScreenManager
 * performs the load. The About, login and restart paths call SceneManager.LoadScene directly
 * instead. Mode flags, the chosen level element and the profile return scene are stored on
 * GameManager and ScreenManager before the switch, where the next scene can read them. Challenge,
 * profile and store first check FeedBH's connection flag and show a popup rather than navigating.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ControlScenes : Singleton<ControlScenes> {
    /// <summary>
    /// Static and overwritten by every GoToLevel call, so it only ever holds the most recently
    /// parsed level file.
    /// </summary>
    private static XDocument xml;
    private static IEnumerable<XElement> lista;

    /// <summary>
    /// Sets isInfinite before requesting the load, so the gameplay scene sees infinite mode when it
    /// starts.
    /// </summary>
    public void GoToInfinito(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.isInfinite = true;
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO];
        ScreenManager.instance.chargeLoading = true;
    }
    /// <summary>
    /// Raises the arcade tutorial flag and then delegates to GoToLevel, which also clears
    /// isInfinite.
    /// </summary>
    public void TutoArcade(string nameLevel)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.isTutoArcade = true;
        GoToLevel(nameLevel);
    }
    /// <summary>
    /// Same as TutoArcade except that the tutorial flag is cleared, so the same level path can
    /// start either tutorial variant.
    /// </summary>
    public void TutoChallenge(string nameLevel)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.Instance.isTutoArcade = false;
        GoToLevel(nameLevel);
    }
    /// <summary>
    /// Plays no sound of its own, because the tutorial entry points already play it before calling
    /// here. The "Levels" resource is loaded and parsed again on every call, and it must exist as a
    /// TextAsset, since ta.text is read without a check.
    /// </summary>
    public void GoToLevel(string nameLevel){
         GameManager.Instance.isInfinite = false;
        TextAsset ta =  Resources.Load("Levels") as TextAsset;
         xml = XDocument.Parse(ta.text);
			lista = xml.Root.Elements("Nivel");
			// The loop does not stop at a match. With duplicate names the last matching Nivel
			// wins, and with no match ScenarioACargar keeps its previous value. Every Nivel
			// element needs a Nombre attribute, because .Value is read on it directly.
			foreach(XElement el in lista)
			{
				if(el.Attribute("Nombre").Value == nameLevel){
					ScreenManager.instance.ScenarioACargar = el;
				}
			}
			
        // This is the same scene infinite mode loads; isInfinite being false and ScenarioACargar
        // being set are what differ.
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO];
        ScreenManager.instance.chargeLoading = true;
    }
    public void GoToFeed(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.FEED];
        ScreenManager.instance.chargeLoading = true;
    }
    public void GoToConfig()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.CONFIG];
        ScreenManager.instance.chargeLoading = true;
    }
    /// <summary>
    /// The connection check is skipped when no FeedBH instance exists. Logged-in users go through
    /// the loading screen, while others jump straight to the login scene with no loading screen.
    /// </summary>
    public void GoToChallenge(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        if(FeedBH.instance!=null && FeedBH.instance.notInternet)
        {
            OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try later");
        }else
        {
            if (GameManager.instance.userData.isLogged)
            {
                ScreenManager.instance.sceneName = Settings.listLevels[SCENES.CHALLENGE];
                ScreenManager.instance.chargeLoading = true;
            }
            else
            {
                SceneManager.LoadScene(Settings.listLevels[SCENES.LOGIN]);
            }
        }
        
    }
    public void GoToAbout(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        SceneManager.LoadScene(Settings.listLevels[SCENES.ABOUT]);
    }
    /// <summary>
    /// Stores the caller's scene so GoToPrevProfile can return to it. Setting idCurrentUser to 0
    /// and isProfileFriend to false selects the player's own profile rather than a friend's.
    /// </summary>
    public void GoToProfile(string currenScene){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        GameManager.instance.prevProfileScene = currenScene;
        GameManager.instance.idCurrentUser = 0;
        GameManager.instance.isProfileFriend = false;
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.PROFILE];
        ScreenManager.instance.chargeLoading = true;
    }
    /// <summary>
    /// Like the overload above, but the return scene is fixed to the feed, and the call is guarded
    /// by the connection and login checks.
    /// </summary>
    public void GoToProfile(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        if(FeedBH.instance!=null && FeedBH.instance.notInternet)
        {
            OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try later");
        }else
        {
            if (GameManager.instance.userData.isLogged)
            {
                GameManager.instance.prevProfileScene = Settings.listLevels[SCENES.FEED];
                GameManager.instance.idCurrentUser = 0;
                GameManager.instance.isProfileFriend = false;
                ScreenManager.instance.sceneName = Settings.listLevels[SCENES.PROFILE];
                ScreenManager.instance.chargeLoading = true;
            }
            else
            {
                SceneManager.LoadScene(Settings.listLevels[SCENES.LOGIN]);
            }
        }
        
    }
    /// <summary>
    /// Returns to whatever the last GoToProfile call recorded; it plays no part in choosing that
    /// scene itself.
    /// </summary>
    public void GoToPrevProfile(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ScreenManager.instance.sceneName = GameManager.instance.prevProfileScene;
        ScreenManager.instance.chargeLoading = true;
    }
    public void GoToRanking(){
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.RANKING];
        ScreenManager.instance.chargeLoading = true;
    }
    public void GoToStore()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        if(FeedBH.instance!=null && FeedBH.instance.notInternet)
        {
            OpenNoConnectionMSG("Connection error", "Unable to connect with the server. Check yout internet connection and try again.", "Try later");
        }else
        {
            ScreenManager.instance.sceneName = Settings.listLevels[SCENES.STORE];
            ScreenManager.instance.chargeLoading = true;
        }
    }
    public void GoToEvents()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        ScreenManager.instance.sceneName = Settings.listLevels[SCENES.WORLDCUP];
        ScreenManager.instance.chargeLoading = true;
    }
    /// <summary>
    /// No button sound; it loads the logo scene immediately instead of going through
    /// ScreenManager's loader.
    /// </summary>
    public void RestartApp(){
        SceneManager.LoadScene(Settings.listLevels[SCENES.LOGOLOADING]);
    }
    /// <summary>
    /// Accepts any scene name and plays no sound, so callers can reload the current scene through
    /// the loader.
    /// </summary>
    public void ReloadScene(string scene)
    {
        ScreenManager.instance.sceneName = scene;
        ScreenManager.instance.chargeLoading = true;
    }
    
    /// <summary>
    /// Both callbacks only write to the log, so closing the popup in either way leaves the player
    /// in the current scene.
    /// </summary>
    private void OpenNoConnectionMSG(string title, string body, string buttonText)
    {
        MNPopup msg = new MNPopup (title, body);
            msg.AddAction (buttonText, delegate () {
                Debug.Log ("Ok action callback");
            });
            
            msg.AddDismissListener (delegate () {
                Debug.Log ("dismiss listener");
            });

            msg.Show ();
    }
}
