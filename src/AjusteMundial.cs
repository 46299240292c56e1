/*
 * Records challenge settings chosen through UI buttons into the challenge held by the
 * AjusteaPuesta singleton. Distractor and power-up ids come from the clicked option's name. The
 * enabled state of the option's first child Image is the selected marker, so each toggle changes
 * the marker and the list together. The secret-challenge flag is kept in a local field, a check
 * object and the challenge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using System;

public class AjusteMundial : MonoBehaviour
{
    /// <summary>
    /// Needs at least four sprites, since SetDistractors indexes it with values 0 to 3.
    /// </summary>
    public Sprite[] imagesDistractors;
    public Image currentDistractor;
    public GameObject secretChallengeCheck;
    public GameObject[] items;
    /// <summary>
    /// Starts false, so the first SecretChallenge call turns the flag on.
    /// </summary>
    bool isSecretChallenge;
    int idDistractor;


    public void SetDistractors()
    {
        // The int overload of Random.Range excludes its upper bound, so the index is 0 to 3. The
        // list stores it shifted to 1 to 4; for example, index 2 is stored as 3.
        idDistractor = UnityEngine.Random.Range(0, 4);
        currentDistractor.sprite = imagesDistractors[idDistractor];
        Singleton<AjusteaPuesta>.instance.challenge.distractores.Add(idDistractor +1);

    }
    public void CleanPowerUpsDistractors()
    {

        // Clears only the visual markers; ids already in the challenge lists stay.
        foreach(GameObject a in items)
        {
            a.transform.GetChild(0).GetComponent<Image>().enabled = false;

        }

    }
    public void SetDistractors(GameObject option)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);

        // A disabled marker means the option is not chosen yet, so the tap adds it. Option names
        // must parse as integers or int.Parse throws.
        if (!option.transform.GetChild(0).GetComponent<Image>().enabled)
        {
            option.transform.GetChild(0).GetComponent<Image>().enabled = true;
            Singleton<AjusteaPuesta>.instance.challenge.distractores.Add( int.Parse(option.name));
        }
        else
        {
            option.transform.GetChild(0).GetComponent<Image>().enabled = false;
            // Removes only the first matching id. Breaking right after Remove stops the
            // enumeration before it continues over the changed list.
            foreach(int a in Singleton<AjusteaPuesta>.instance.challenge.distractores)
            {
                if(a == int.Parse(option.name))
                {
                    Singleton<AjusteaPuesta>.instance.challenge.distractores.Remove(a);
                    break;
                }
            }
        }
    }
    public void SetPowerUps(GameObject option)
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);

        if (!option.transform.GetChild(0).GetComponent<Image>().enabled)
        {
            option.transform.GetChild(0).GetComponent<Image>().enabled = true;
            Singleton<AjusteaPuesta>.instance.challenge.powerUps.Add(int.Parse(option.name));
        }
        else
        {
            option.transform.GetChild(0).GetComponent<Image>().enabled = false;
            foreach (int a in Singleton<AjusteaPuesta>.instance.challenge.powerUps)
            {
                if (a == int.Parse(option.name))
                {
                    Singleton<AjusteaPuesta>.instance.challenge.powerUps.Remove(a);
                    break;
                }
            }
        }
        // Logs the current power-up ids after every toggle.
        foreach (int a in Singleton<AjusteaPuesta>.instance.challenge.powerUps)
        {
            print(a);
        }
    }

    public void SecretChallenge()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        if (!isSecretChallenge)
        {
            isSecretChallenge = true;
            secretChallengeCheck.SetActive(true);
        } else
        {
            isSecretChallenge = false;
            secretChallengeCheck.SetActive(false);
        }
        Singleton<AjusteaPuesta>.instance.challenge.isSecretChallenge = isSecretChallenge;
    }
}
