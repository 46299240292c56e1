/*
 * Drives an about screen: the log-out button is shown only while the stored user data says logged
 * in, and each action plays the button sound first.
 */
using Lambda_App;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class AboutBH : MonoBehaviour {    
    public Button logOut;
    public void Start()
    {
        this.logOut.gameObject.SetActive(GameManager.instance.userData.isLogged);
    }

    public void OpenPage(string url)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        Application.OpenURL(url);
    }
   
    public void LogOut()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        Singleton<Cloud>.instance.LogOut();

    }


}
