/*
 * Holds the current interface language as static state and looks up translated strings. The
 * language is resolved lazily on first read, from the saved preference or else the system
 * language. getTranslation serves every get helper and falls back to the first listed language.
 * ChangeLanguage validates a code, saves it and broadcasts UpdateTranslations to the active
 * objects in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    /// <summary>
    /// The two lists are parallel: index i pairs a code with a SystemLanguage. Translate arrays
    /// must follow the same order and length.
    /// </summary>
    public static List<string> languages = new List<string> { "en", "fr", "es", "it", "pl", "pt" };
    public static List<SystemLanguage> systemLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Spanish, SystemLanguage.Italian, SystemLanguage.Polish, SystemLanguage.Portuguese };

    private static string _language = "";

    /// <summary>
    /// The first read resolves the language with sendUpdate false, so nothing is saved or
    /// broadcast. An unknown saved code ends up as en.
    /// </summary>
    public static string language { get { if (_language == "") { ChangeLanguage(PlayerPrefs.GetString("Language", GetLanguage(Application.systemLanguage)), false); } return _language; } private set { _language = value; } }

    public static string Translate(string[] loc)
    {
        if (loc.Length != languages.Count)
        {
            Debug.LogError("Translation array incomplete or has too many items");
            return "ARRAY ERROR";
        }
        if (languages.IndexOf(language) == -1)
        {
            return "LANG ERR";
        }
        // The entry's position in languages picks the string: with language es this returns
        // loc[2].
        return loc[languages.IndexOf(language)];
    }

    public static string getGeneric(string ID, string lang = "") 
    { 
        return getTranslation(Translations.Generic.Instance, ID, lang);
    }

    public static string getUpdaterManager(string ID, string lang = "")
    {
        return getTranslation(Translations.UpdaterManagerTexts.Instance, ID, lang);
    }

    public static string getRentavexUpdater(string ID, string lang = "")
    {
        return getTranslation(Translations.RentavexUpdaterTexts.Instance, ID, lang);
    }

    public static string getPopup(string ID, string lang = "") 
    { 
        return getTranslation(Translations.Popups.Instance, ID, lang); 
    }

    public static string getSettings(string ID, string lang = "") 
    {
        return getTranslation(Translations.Settings.Instance, ID, lang);
    }

    public static string getDiscordWidget(string ID, string lang = "")
    {
        return getTranslation(Translations.DiscordWidget.Instance, ID, lang);
    }

    public static string getDiscordRichPresence(string ID, string lang = "") 
    {
        return getTranslation(Translations.DiscordRichPresence.Instance, ID, lang);
    }

    /// <summary>
    /// For example, lang PT becomes pt, and an unknown code falls back to en. An empty pt value
    /// retries en, and a lookup that throws leaves the NOTFOUND placeholder.
    /// </summary>
    public static string getTranslation (Translations.DB database, string ID, string lang = "")
    {
        if (string.IsNullOrEmpty(lang))
        { 
            lang = language; 
        }
        lang = lang.ToLower();
        if (!languages.Contains(lang))
        {
            lang = languages[0];
        }
        string returnStr = "NOTFOUND : " + ID;
        try
        {
            returnStr = database.GetRow(ID).GetStringData(lang);
            if (returnStr == string.Empty && lang != languages[0])
            {
                returnStr = database.GetRow(ID).GetStringData(languages[0]);
            }
        }
        catch { Debug.Log("NOTFOUND : " + ID); }
        return returnStr;
    }

    public static void ChangeLanguage(string newLang, bool sendUpdate = true)
    {
        // Reapplying the current language does nothing. An invalid code before any language is set
        // falls back to en; otherwise only a warning is logged.
        if (_language == "" || newLang.ToLower() != _language)
        { 
            if (languages.Contains(newLang.ToLower()))
            { 
                language = newLang.ToLower();
                if (sendUpdate)
                { 
                    PlayerPrefs.SetString("Language", language); 
                    UpdateAllTranslations();
                }
            }
            else
            {
                if (_language == "")
                {
                    ChangeLanguage("en", sendUpdate);
                }
                Debug.LogWarning("Trying to stablish an invalid language");
            }
        }
    }

    public static void UpdateAllTranslations()
    {
        // FindObjectsOfType skips inactive objects, so hidden UI is not refreshed here.
        // DontRequireReceiver avoids errors on objects that lack the method.
        foreach (Transform t in GameObject.FindObjectsOfType<Transform>())
        {
            t.SendMessage("UpdateTranslations",SendMessageOptions.DontRequireReceiver);
        }
    }

    public static string GetLanguage (SystemLanguage l)
    {
        if (!systemLanguages.Contains(l))
        {
            return languages[0];
        }
        // Italian maps to index 3, which gives it. A language missing from the list, such as
        // German, gives en.
        return languages[systemLanguages.IndexOf(l)];
    }

    public void SetLanguage (string newLang)
    {
        ChangeLanguage(newLang);
    }
}
