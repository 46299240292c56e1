/*
 * Starts the music track listed under SOLNETRO when the object starts.
 */
using UnityEngine;

public class PlayMainTheme : MonoBehaviour
{
    void Start()
    {
        AudioController.PlayMusic(Settings.listAudios[AUDIOS.SOLNETRO], 1.0f);
    }
}
