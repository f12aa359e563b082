/*
 * Language picker popup. Show fills the flag container with one clone of a template per language,
 * sizes the popup to fit the flags or the title, and reports the open to PopupsManager through the
 * active property. Cancel destroys the clones, re-enables the template for the next Show and
 * closes. Escape cancels.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class LanguagesPopup : MonoBehaviour
{
    public TMP_Text title; 
    private Sprite flags;
    public RectTransform popup;
    public Transform flagsContainer;
    public GameObject prefab;
    public GameObject returnToSettings;

    /// <summary>
    /// Setting this both toggles the object and notifies PopupsManager, so opens and closes stay
    /// paired.
    /// </summary>
    public bool active { get { return gameObject.activeSelf; } set { gameObject.SetActive(value); if (value) PopupsManager.OnPopupOpened(); else PopupsManager.OnPopupClosed(); } }

    public void Show()
    {
        active = true;
        foreach (string lang in Localization.languages)
        {
            GameObject go = Instantiate(prefab, flagsContainer);
            go.name = lang;
            go.GetComponent<LanguageButton>().language = lang;
            go.GetComponent<LanguageButton>().SetFlag(GetFlag(lang));
        }
        // Width is the larger of all flags' preferred width and the title width plus 40, then plus
        // 30. For example, 5 languages at 60 each and a 200-wide title give max(300, 240) + 30 =
        // 330.
        float tmpWidth = Mathf.Max(prefab.GetComponent<LayoutElement>().preferredWidth * Localization.languages.Count, title.GetComponent<RectTransform>().sizeDelta.x + 40) + 30;
        popup.sizeDelta = new Vector2(tmpWidth, popup.sizeDelta.y);
        // The template is hidden only after cloning, so the clones come out active, and Cancel
        // shows it again.
        prefab.SetActive(false);

        returnToSettings.SetActive(PopupsManager.Settings.menuType == SettingsPopup.Menu.Languages);

        UpdateTranslations();
    }

    void Update()
    {
        if (Keyboard.current[Key.Escape].wasPressedThisFrame)
            Cancel();
    }

    public void UpdateTranslations()
    {
        title.text = Localization.getSettings("languageSelection", "");
        returnToSettings.GetComponentInChildren<TMP_Text>().text = Localization.getGeneric("back", "");
    }

    public void Cancel()
    {
        foreach (Transform t in flagsContainer.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject != prefab && t != flagsContainer)
                Destroy(t.gameObject);
        }
        prefab.SetActive(true);
        active = false;
    }

    public static Sprite GetFlag(string name)
    {
        // Unknown names fall back to the "empty" sprite in Flags.
        if(!Localization.languages.Contains(name)) name = "empty";
        Sprite[] flags = Resources.LoadAll<Sprite>("Flags");
        foreach (Sprite flag in flags)
        {
            if (flag.name == name)
                return flag;
        }
        return (Sprite)Resources.Load("Flags");
    }
}
