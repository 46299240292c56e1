using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using System.Xml.Linq;


/// <summary>
/// Bet picker: the slider and text field both show a stake from 0 up to limite and are kept in step
/// with each other.
/// </summary>
public class AjusteaPuesta : Singleton<AjusteaPuesta> {

    #region MonoBehaviour
    /// <summary>
    /// Runs every frame to clamp the field: empty or below 1 becomes 0, and above limite it
    /// becomes limite. Int32.Parse throws on non-numeric or overflowing text.
    /// </summary>
    void Update () {
        if (string.IsNullOrEmpty(inputText.text))
        {
            inputText.text = "0";
            return;
        }
        else if (System.Int32.Parse(inputText.text) > limite)
        {
            inputText.text = limite.ToString();
            return;
        }
        else if (System.Int32.Parse(inputText.text) < 1)
        {
            inputText.text = "0";
            return;
        }
    }

    #endregion

    #region Methods
    /// <summary>
    /// limite is the smaller of the player's coins and the control's amount minus transit_coins,
    /// unless an event is running or there is no control, in which case it is all the player's
    /// coins.
    /// </summary>
    public void OnEnable()
    {
        if (Singleton<EventBH>.instance != null)
        {
            limite = GameManager.instance.userData.coinsAcumulated; // definimos cuantas monedas mostrara en el ajustador
        }
        else
        {
            if (GameManager.instance.currentControl != null)
            {
                if(GameManager.instance.userData.coinsAcumulated <= GameManager.instance.currentControl.amount - GameManager.instance.currentControl.transit_coins)
                {
                    limite = GameManager.instance.userData.coinsAcumulated; // definimos cuantas monedas mostrara en el ajustador
                }
                else
                {
                    limite = GameManager.instance.currentControl.amount - GameManager.instance.currentControl.transit_coins; // definimos cuantas monedas mostrara en el ajustador
                }
            }
            else
            {
                limite = GameManager.instance.userData.coinsAcumulated; // definimos cuantas monedas mostrara en el ajustador
            }
        }
        coins.text = GameManager.instance.userData.coinsAcumulated.ToString(); // monedas totales
        if (coins2 != null)
        {
            coins2.text = limite.ToString(); // monedas para la apuesta - si no es un field
        }
        inputText.text = limite.ToString();
        // The slider starts full, so the field shows the whole limite as the initial bet.
        sliderBet.value = 1;
    }

    /// <summary>
    /// Maps the 0 to 1 slider onto coins, truncating; for example 0.37 with limite 50 gives 18.
    /// </summary>
    public void SliderChanged()
    {
        // Queremos ajustar la cantidad de monedas con el acumulado que hay en ese momento
        inputText.text = ((int)(sliderBet.value * limite)).ToString();
    }

    /// <summary>
    /// With limite 0 this divides by zero and the slider receives Infinity or NaN.
    /// </summary>
    public void CampoChanged()
    {
        // Si alteramos el campo, movemos el slider
        sliderBet.value = float.Parse(inputText.text) / (limite);
    }

    /// <param name="nameLevel">Nombre del nivel que queremos jugar</param>
    public void GoToChallenge(string nameLevel)
    {
        // Finds the Nivel element in the Levels resource whose Nombre matches; if several match,
        // the last one is used, and if none match the previous scenario is kept.
        GameManager.Instance.isInfinite = false;

        TextAsset textAsset = Resources.Load("Levels") as TextAsset;
        XDocument dataXML = XDocument.Parse(textAsset.text);
        var levels = dataXML.Root.Elements("Nivel");
        foreach (XElement level in levels)
        {
            if(level.Attribute("Nombre").Value == nameLevel)
            {
                Singleton<ScreenManager>.instance.ScenarioACargar = level;
            }
        }
                        // No he calibrado el PowUp magnetismo, por si acaso, lo ponemos como Distractor.
        if (Singleton<TutorialManager>.instance.pasoTuto == 5)
        {
            // During the tutorial's final challenge only item 1 is offered, and the stake typed in
            // the field is kept as the tutorial bet.
            GameManager.instance.itemsDistOrPu = new List<int>();
            GameManager.instance.itemsDistOrPu.Add(1); // Importante, el magnetismo está puesto como PU y no como DISTRACTOR
            GameManager.instance.tutoChallengeBet = int.Parse(inputText.text);
        }

        Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.GAMEPLAYINFINITO]; // con lo siguiente, me carga bien el nivel
        Singleton<ScreenManager>.instance.chargeLoading = true;
        GameManager.instance.isChallenge = true;
    }

    public void ButtonChallenge(string type)
    {
        // Guards against double taps creating two challenges; nothing shown here ever sets the
        // flag back to false.
        if (pressedChallenge)
        {
            return;
        }
        pressedChallenge = true;
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        challenge.bet = int.Parse(inputText.text);
        challenge.challenger_id = GameManager.instance.userData.mainId;
        challenge.challenged_id = GameManager.instance.currentControl.user_id;
        challenge.challenge_type = type;
        GameManager.instance.prevChallengeScene = currScene;
        // Sends the stored challenge settings; the challenged user is the current control's user.
        Singleton<Cloud>.instance.CreateChallenge(challenge.bet, challenge.challenger_id, challenge.challenged_id, challenge.challenge_type, challenge.isSecretChallenge, challenge.distractores, challenge.powerUps);
    }

    public void ButtonChallengeEvent(string type)
    {
        if (pressedChallenge)
        {
            return;
        }
        pressedChallenge = true;
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        challenge.bet = int.Parse(inputText.text);
        challenge.challenger_id = GameManager.instance.userData.mainId;
        // Event challenges have no single opponent, force distractors 1 to 4 with no power-ups,
        // are never secret, and carry the event and team from the current control.
        challenge.challenged_id = 0;
        challenge.distractores.Clear();
        challenge.powerUps.Clear();
        challenge.distractores.Add(1);
        challenge.distractores.Add(2);
        challenge.distractores.Add(3);
        challenge.distractores.Add(4);
        challenge.isSecretChallenge = false;
        challenge.challenge_type = type;
        challenge.event_id = GameManager.instance.currentControl.event_id;
        challenge.team_id = GameManager.instance.currentControl.team.team_id;
        GameManager.instance.prevChallengeScene = currScene;
        Singleton<Cloud>.instance.CreateChallengeEvent(challenge.bet, challenge.challenger_id, challenge.challenged_id, challenge.challenge_type, 
            challenge.isSecretChallenge,challenge.distractores,challenge.powerUps, challenge.event_id,challenge.team_id);
    }

    /// <summary>
    /// Boton de volver
    /// </summary>
    public void BackButton()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Metodo para mostrar el tooltip que explica palabra Reto y Desafío
    /// </summary>
    public void ShowInfo()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        info.SetActive(true);
    }

    /// <summary>
    /// Metodo para esconder el tooltip que explica palabra Reto y Desafío
    /// </summary>
    public void HideInfo()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        info.SetActive(false);
    }
    #endregion

    #region Attributes
    public TextMeshProUGUI coins, coins2;
    public Slider sliderBet;
    public TMP_InputField inputText;
    public GameObject info;    // objeto con el tooltip
    public string currScene;
    private int limite; // nos limita el abonar mas monedas de la cuenta como apuesta
    private float newSliderBet;
    public ViewChallenge challenge;
    public bool pressedChallenge = false;
    #endregion
}
