using UnityEngine;
using System.Collections;

/// <summary>
/// Fills texts from the Localizer table of myScene, pairing arrayTextsToChange[i] with the key
/// arrayDataFortexts[i].
/// </summary>
public class LocalizeProForThisScene : MonoBehaviour
{
    // script that is attached on every gameobject tat has a text and whant it's text to be loaded by localization
    //el script es que esta atachado a cada gameObject que tenga texto y quiera que el texto se cliente desde la localizacion

    public TextMeshProController[] arrayTextsToChange;  // genarlmente la cantidad de objetos que quiero que cambien su texto es de 1, pero por si tengo objetos que que su texto este relacionado con otro objeto podria agregar mas
    //al array de objetos de texto, se arrastra el objeto que tenga el script textMeshCntroler
    public string[] arrayDataFortexts; // agregar el nombre de los datos en loc_strings cuidando el orden con arrayTextstoChange
    public SCENES myScene;

    void Start()
    {
        ChangeTexts();
    }

    public void ChangeTexts()
    {
        // The arrays pair by index, so differing lengths abort before any text changes.
        if (arrayTextsToChange.Length != arrayDataFortexts.Length)
        {
            Debug.LogError("The arrays have diferent sizes. They must have the same Length");
            return;
        }
        if (myScene == SCENES.NONE)
        {
            Debug.LogError("Aun no has seleccionado de cual escena quieres tomar los textos");
            return;
        }
        GameObject parent = this.gameObject;
        while (parent.transform.parent != null)
        {
            parent = parent.transform.parent.gameObject;
        }

        // Texts come from the language current at this call.
        System.Collections.Hashtable miTablita = Localizer.getSimpleTexts(Settings.listLevels[myScene]);

        for (int i = 0; i < arrayTextsToChange.Length; i++)
        {
            // A key missing from the table leaves that text as it is.
            if (miTablita[arrayDataFortexts[i]] == null) continue;
            arrayTextsToChange[i].SetAllText(miTablita[arrayDataFortexts[i]].ToString());
        }
    }

    /// <summary>
    /// Switches and saves the language, then reloads only this component's texts; other components
    /// keep their old texts.
    /// </summary>
    public void ChangeLanguage(string prefix)
    {
        Localizer.changeLang(prefix);
        ChangeTexts();
    }

}
