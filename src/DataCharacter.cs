/*
 * Handles a tap on one character entry. If the user owns a character whose id matches this
 * character's head_id, it makes that the current head and fills the profile screen with its name,
 * description, type icon and share image. Otherwise it opens the store scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;


public class DataCharacter : MonoBehaviour
{
    public Character character;
    public void ButtonCharacter()
    {
        AudioController.Play(Settings.listAudios[AUDIOS.BOTON]);
        foreach (ViewCharacter viewCharacter in GameManager.instance.userData.characters)
        {
            if (viewCharacter.id == character.head_id)
            {
                // Unloads the profile's current assets before ChangeCharacter loads the newly
                // chosen head.
                Singleton<ProfileBH>.instance.UnloadAssets(false);
                GameManager.instance.userData.idHead = viewCharacter.id;
                Singleton<ProfileBH>.instance.ChangeCharacter(viewCharacter.id);
                Singleton<ProfileBH>.instance.nombreJugador.text = character.nameCharacter;
                Singleton<ProfileBH>.instance.descripcion.text = character.description;
                // idType counts from 1, so idType 2 picks typeCharacters[1]. Zero or below clears
                // the sprite, and the next line hides the icon.
                Singleton<ProfileBH>.instance.typeCharacterImage.sprite = (character.idType > 0) ? 
                    Singleton<ProfileBH>.instance.typeCharacters[character.idType - 1] : null;
                Singleton<ProfileBH>.instance.typeCharacterImage.gameObject.SetActive(character.idType > 0);
                Singleton<ProfileBH>.instance.cvCharacterDesc.SetActive(true);
                Singleton<ProfileBH>.instance.urlShareImage = character.shareImageUrl;
                Singleton<ProfileBH>.instance.parent.localPosition = Singleton<ProfileBH>.instance.positionVistacharacter.localPosition;
                return;
            }
        }
    // Reached only when no owned character matched, because a match returns early.
    Singleton<ScreenManager>.instance.sceneName = Settings.listLevels[SCENES.STORE];
    Singleton<ScreenManager>.instance.chargeLoading = true;
}
}
