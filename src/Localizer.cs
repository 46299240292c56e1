/*
 * Chooses a language prefix, from the saved user data or else from the device language, and serves
 * localized strings read from the loc_strings XML resource, grouped by Escena elements and keyed
 * by each Texto's Nombre attribute. The static constructor runs on first use of the class, fixes
 * the prefix, saves it back through PersistentUserData and indexes the scene names. After that,
 * text lookups read the Texto attribute named by the current prefix. changeLang switches the
 * prefix for later lookups and persists it, while tables already returned keep their old strings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using UnityEngine;
/// <summary>
/// Holds only static state; getSimpleTextsMsg is the one member that needs an instance.
/// </summary>
public class Localizer
{
    /// <summary>
    /// Code that names the XML attribute read on each Texto, e.g. "SP" reads the SP attribute.
    /// </summary>
    private static string localPrefix; // define in what idioma do you startt the high scea got from you app. locale
    /// <summary>
    /// Maps each Escena Nombre to its position in document order; lookups only test whether a name
    /// is present.
    /// </summary>
    private static System.Collections.Hashtable index;
    /// <summary>
    /// Parsed once in the static constructor and kept for every later lookup, so changes to
    /// loc_strings at runtime are not seen.
    /// </summary>
    private static XDocument xml;
    /// <summary>
    /// Lazy query over the Escena elements; each Where over it walks the parsed document again.
    /// </summary>
    private static IEnumerable<XElement> lista;

    /// <summary>
    /// Runs once, on the first access to any Localizer member, and needs GameManager.Instance and
    /// its userData to exist by then.
    /// </summary>
    static Localizer()
    {
        // we get the user language
        localPrefix = GameManager.Instance.userData.language;


        // A language stored by an earlier run skips the whole switch, so the device language is
        // consulted only while nothing is saved.
        if(string.IsNullOrEmpty(localPrefix))
        {
            Debug.Log("Language is not configured. We take system Language");
            // Maps the device language to the prefix used as attribute names in loc_strings; the
            // XML must use these exact codes, e.g. Spanish gives "SP" and German "GE".
            switch (Application.systemLanguage)
            {
                // Each case sets the prefix, copies it into userData and saves that data, so the
                // choice survives to the next start and the switch is not reached again.
                case SystemLanguage.Afrikaans:
                    localPrefix = "AF";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Arabic:
                    localPrefix = "AR";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Basque:
                    localPrefix = "BA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Belarusian:
                    localPrefix = "BE";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Bulgarian:
                    localPrefix = "BU";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Catalan:
                    localPrefix = "CA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                // Chinese, ChineseSimplified and ChineseTraditional all share the CH prefix, so
                // one CH attribute serves all three.
                case SystemLanguage.Chinese:
                    localPrefix = "CH";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.ChineseSimplified:
                    localPrefix = "CH";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.ChineseTraditional:
                    localPrefix = "CH";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Czech:
                    localPrefix = "CZ";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Danish:
                    localPrefix = "DA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Dutch:
                    localPrefix = "DU";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.English:
                    localPrefix = "EN";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                // Estonian takes ES here while Spanish uses SP further down, so an XML attribute
                // named ES is read for Estonian devices.
                case SystemLanguage.Estonian:
                    localPrefix = "ES";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Faroese:
                    localPrefix = "FA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Finnish:
                    localPrefix = "FI";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.French:
                    localPrefix = "FR";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.German:
                    localPrefix = "GE";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Greek:
                    localPrefix = "GR";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Hebrew:
                    localPrefix = "HE";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Hungarian:
                    localPrefix = "HU";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Icelandic:
                    localPrefix = "IC";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Indonesian:
                    localPrefix = "IN";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Italian:
                    localPrefix = "IT";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Japanese:
                    localPrefix = "JA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Korean:
                    localPrefix = "KO";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Latvian:
                    localPrefix = "LA";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Lithuanian:
                    localPrefix = "LI";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Norwegian:
                    localPrefix = "NO";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Polish:
                    localPrefix = "PO";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Portuguese:
                    localPrefix = "PT";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Romanian:
                    localPrefix = "RO";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Russian:
                    localPrefix = "RU";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.SerboCroatian:
                    localPrefix = "SE";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Slovak:
                    localPrefix = "SL";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Slovenian:
                    localPrefix = "SO";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Spanish:
                    localPrefix = "SP";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Swedish:
                    localPrefix = "SW";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Thai:
                    localPrefix = "TH";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Turkish:
                    localPrefix = "TU";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Ukrainian:
                    localPrefix = "UK";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                case SystemLanguage.Vietnamese:
                    localPrefix = "VI";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
                // Any language without its own case, including an unknown one, falls back to EN,
                // so the XML needs an EN attribute on every Texto to cover those devices.
                default:
                    localPrefix = "EN";
                    GameManager.Instance.userData.language = localPrefix;
                    Debug.Log("Language is: " + localPrefix);
                    PersistentUserData.SaveUserData(GameManager.Instance.userData);
                    break;
            }
        }

        Debug.Log("Language is: " + localPrefix);
        // Loads loc_strings from a Resources folder as text; if the asset is missing, doc is null
        // and reading its text throws, failing the type initializer.
        TextAsset doc = Resources.Load("loc_strings") as TextAsset;
        index = new Hashtable();
        // XDocument.Parse throws on malformed XML, which also fails the type initializer.
        xml = XDocument.Parse(doc.text);

        int ind = 0;
        lista = xml.Root.Elements("Escena");
        // Numbers the scenes in document order, e.g. the third Escena gets 2. Hashtable.Add throws
        // on a repeated Nombre, so two scenes with the same name stop the class from initializing.
        foreach (XElement esc in xml.Root.Elements("Escena"))
        {
            index.Add(esc.Attribute("Nombre").Value, ind);
            ind++;
        }

    }

    /// <summary>
    /// Returns the prefix now in use, whether it came from saved data, the device or changeLang.
    /// </summary>
    public static string currentLang() { return localPrefix; }
    /// <summary>
    /// Takes the prefix as given without checking it against the XML; later lookups read an
    /// attribute of that exact name, so it must be present on every Texto of the scenes being read.
    /// </summary>
    public static void changeLang(string prefix) {
        localPrefix = prefix;
        GameManager.Instance.userData.language = prefix;
        // Saving here makes the new choice the one the static constructor finds on the next run.
        PersistentUserData.SaveUserData(GameManager.Instance.userData);
        Debug.Log("Language Changed to: " + localPrefix);
    }

    /// <summary>
    /// Builds a table from Texto Nombre to "text;scale", the current prefix attribute joined by a
    /// semicolon to the attribute named prefix plus Scale, e.g. "Hola;1.2" from SP and SPScale.
    /// Returns null when the scene name was not indexed.
    /// </summary>
    public static Hashtable getTexts(string sceneName)
    {
        Debug.Log("busca " + sceneName);
        Hashtable h = new Hashtable();
        // Hashtable returns null for an absent key, so this test is the only guard against unknown
        // scene names.
        if (index[sceneName] != null)
        {
            // SingleOrDefault finds the one Escena with this name; the index check above makes
            // sure one exists.
            XElement src = lista.Where(x => x.Attribute("Nombre").Value == sceneName).SingleOrDefault();
            foreach (XElement txt in src.Elements("Texto"))
            {
                Debug.Log("Estoy agregando un elemento (getTexts) => " + txt.Attribute("Nombre").Value);
                // Concatenating the XAttribute objects logs them as name="value" pairs, and a
                // missing one as nothing, just before Add reads their values.
                Debug.Log("Metiendole el param: " + txt.Attribute(localPrefix)+ ";" +txt.Attribute(localPrefix + "Scale"));
                // Each Texto needs both attributes; a missing one gives a null whose Value throws,
                // and a repeated Nombre within a scene makes Add throw.
                h.Add(txt.Attribute("Nombre").Value, txt.Attribute(localPrefix).Value + ";" + txt.Attribute(localPrefix + "Scale").Value);
            }
            // An indexed scene with no Texto children still returns an empty table rather than
            // null.
            return h;
        }
       
        return null;
    }

    /// <summary>
    /// Same lookup as getTexts without the scale part: maps each Texto Nombre to the text in the
    /// current language, or logs and returns null when the scene is not in the XML. Callers index
    /// the result by key, and a key absent from it reads as null.
    /// </summary>
    public static Hashtable getSimpleTexts(string sceneName)
    {
        Hashtable h = new Hashtable();
        if (index[sceneName] != null)
        {
            XElement src = lista.Where(x => x.Attribute("Nombre").Value == sceneName).SingleOrDefault();
            foreach (XElement txt in src.Elements("Texto"))
            {
                // Unlike getCharacterDialog, nothing here catches a missing language attribute or
                // a repeated Nombre, so either aborts the whole call.
                h.Add(txt.Attribute("Nombre").Value, txt.Attribute(localPrefix).Value);
            }
            return h;
        }
        else
        {
            // Only this branch logs; the caller still gets null and must handle it.
            Debug.Log("En el archivo XML no está configurada tu escena, debes agregarla");
        }
        return null;
    }

    /// <summary>
    /// Maps each Texto Nombre to its Personaje attribute for the named scene; returns null when the
    /// scene is not indexed.
    /// </summary>
    public static Hashtable getCharacterDialog(string sceneName)
    {
        Hashtable h = new Hashtable();
        if (index[sceneName] != null)
        {
            XElement src = lista.Where(x => x.Attribute("Nombre").Value == sceneName).SingleOrDefault();
            foreach (XElement txt in src.Elements("Texto"))
            {
                // Each entry is tried alone; a Texto without Personaje or with a repeated Nombre
                // is skipped silently, so the table may hold fewer entries than the scene has
                // texts.
                try
                {
                    h.Add(txt.Attribute("Nombre").Value, txt.Attribute("Personaje").Value);
                }
                catch (System.Exception)
                {
                }
                
            }
            return h;
        }
        else
        {
            Debug.Log("En el archivo XML no está configurada tu escena, debes agregarla");
        }
            
        return null;
    }

    /// <summary>
    /// Message-style entry point: datos[0] is the scene name and datos[1] the name of the
    /// GameObject to find; that object receives the table, or null for an unknown scene, through
    /// SendMessage to its SetTextos method. It needs at least two elements and an active object by
    /// that name.
    /// </summary>
    public void getSimpleTextsMsg(string[] datos)
    {
        GameObject objeto = GameObject.Find(datos[1]);
        objeto.SendMessage("SetTextos", getSimpleTexts(datos[0]));
    }

}
