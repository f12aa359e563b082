/*
 * Singleton that exposes the five popups through static properties and shows a shared background
 * image while at least one of them is open. Awake stores the instance, and the static getters
 * return null until then. Popups call OnPopupOpened or OnPopupClosed after changing their own
 * active state, and the background is then recomputed from all five.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupsManager : MonoBehaviour
{

    public static PopupsManager Instance;

    public static PasswordPopup Password
    {
        get
        {
            if (Instance != null)
                return Instance.password;
            else
                return null;
        }
    }

    public static LanguagesPopup Languages
    {
        get
        {
            if (Instance != null)
                return Instance.languages;
            else
                return null;
        }
    }

    public static DialogPopup Dialog
    {
        get
        {
            if (Instance != null)
                return Instance.dialog;
            else
                return null;
        }
    }

    public static SelfUpdaterUI SelfUpdater
    {
        get
        {
            if (Instance != null)
                return Instance.selfUpdater;
            else
                return null;
        }
    }

    public static SettingsPopup Settings
    {
        get
        {
            if (Instance != null)
                return Instance.settings;
            else
                return null;
        }
    }

    public PasswordPopup password;
    public LanguagesPopup languages;
    public DialogPopup dialog;
    public SelfUpdaterUI selfUpdater;
    public SettingsPopup settings;

    public Image background;

    private void Awake()
    {
        PopupsManager.Instance = this;
    }

    public static bool AnyPopupOpen(System.Type caller = null)
    {
        // && binds tighter than ||, so each term reads as "caller is not this popup and this popup
        // is open", and passing a type leaves that popup out. All five references must be set,
        // because each one is dereferenced.
        return caller != typeof(PasswordPopup) && Password.gameObject.activeSelf || caller != typeof(LanguagesPopup) && PopupsManager.Languages.active || caller != typeof(DialogPopup) && PopupsManager.Dialog.isActive || caller != typeof(SelfUpdaterUI) && PopupsManager.SelfUpdater.isActive || caller != typeof(SettingsPopup) && PopupsManager.Settings.active;
    }

    public static void OnPopupOpened(System.Type caller = null)
    {
        // caller is not passed on, so every popup counts, including the one that called.
        Instance.background.gameObject.SetActive(AnyPopupOpen());
    }

    public static void OnPopupClosed(System.Type caller = null)
    {
        Instance.background.gameObject.SetActive(AnyPopupOpen());
    }
}
