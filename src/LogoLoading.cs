using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoLoading : MonoBehaviour
{
    private GameManager gm;

    /// <summary>
    /// Awake waits 0.5 s before leaving, while Start puts the GameManager in InitApp.
    /// </summary>
    void Awake()
    {
        StartCoroutine(CargaEmpty());
    }

    // Start is called before the first frame update
    void Start()
    {
        // Obtener el gameManager
        gm = GameManager.Instance;
        // Asignar el controlador al delegado del GameManager
        gm.handler += DoNothing;
        //Cambiar el stado del juego del GameManager a InitApp
        gm.SetGameState(GameState.InitApp);
    }

    // Metodo del delegado
    void DoNothing(GameState state)
    {
    }

    // Cargar la escena Empty
    IEnumerator CargaEmpty()
    {
        yield return new WaitForSeconds(0.5f);
        // Replaces this scene with the EMPTY scene after half a second of scaled time.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Settings.listLevels[SCENES.EMPTY]);
    }
}
