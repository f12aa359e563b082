/*
 * Builds a settings popup whose buttons are reused across several menus: InstantiateMenuType
 * records the current Menu, hides every button and sends each one an Initialize action, and Action
 * decides from the menu and the button id what the button shows and what a Click does. Clicks
 * either change a stored setting and rebuild the menu through RefreshMenu, or switch to another
 * menu. The Languages and RentavexUpdater menus make this popup invisible without deactivating it
 * and open a separate popup. Update then notices when that popup closes and calls Back, which
 * returns to Settings. The Settings and Discord menus close the popup instead.
 */
using Discord;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Popup behaviour whose buttons and title are rebuilt from menuType each time the menu changes,
/// the translations change or the updater state changes.
/// </summary>
public class SettingsPopup : MonoBehaviour {
    /// <summary>
    /// Pooled buttons shared by every menu; a button's meaning comes only from its id and the
    /// current menuType, so the same object can be a Discord toggle in one menu and an auto-refresh
    /// choice in another.
    /// </summary>
    public List<SettingsButton> buttons = new List<SettingsButton>();

    /// <summary>
    /// Menu currently built; Action, Back, Update and UpdateTitle all branch on it, so it has to be
    /// set before any button is initialized.
    /// </summary>
    public Menu menuType;
    public TMP_Text title;

    public RectTransform popup;
    /// <summary>
    /// Layout group whose preferred height drives the popup height in CheckPopupSize.
    /// </summary>
    public VerticalLayoutGroup buttonsContainer;

    /// <summary>
    /// Set once Discord status initialization throws; from then on the Settings entry with id 1
    /// gets no Setup call, so the Discord rich presence submenu can no longer be opened.
    /// </summary>
    public bool discordError = false;

    // Use this for initialization
    void Start() {
        // Rebuilds the open menu when the updater state changes, so the updater entry's state
        // marker stays current; nothing happens while the popup is closed.
        RentavexVersionManager.instance.updateStateCallback.AddListener(delegate (RentavexVersionManager.State s) {
            if (active)
                RefreshMenu();
        });
    }

    /// <summary>
    /// Opens the popup on the main Settings menu; setting active first makes the object active
    /// before the buttons are built.
    /// </summary>
    public void Show() {
        active = true;

        InstantiateMenuType(Menu.Settings);
    }
    /// <summary>
    /// Opens the popup directly on the Discord links menu, which Back closes rather than returning
    /// to Settings.
    /// </summary>
    public void ShowDiscord() {
        active = true;

        InstantiateMenuType(Menu.Discord);
    }

    /// <summary>
    /// Visibility of this popup's own content, separate from active; alpha exactly 1 counts as
    /// shown, and hiding also stops the content from catching clicks while the object, and so
    /// Update, keeps running.
    /// </summary>
    public bool cgEnabled {
        get {
            return cg.alpha == 1f;
        }
        set {
            cg.alpha = value ? 1f : 0f;
            cg.blocksRaycasts = value;
        }
    }
    /// <summary>
    /// Whether the popup's GameObject is active; every assignment also notifies PopupsManager
    /// (opened for true, closed for false), whatever the previous state was.
    /// </summary>
    public bool active {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive(value);
            if (value)
                PopupsManager.OnPopupOpened();
            else
                PopupsManager.OnPopupClosed();
        }
    }

    /// <summary>
    /// Forces a canvas layout pass first so preferredHeight includes the buttons just set up, then
    /// sets height to that plus 75, never under 150. For example, a preferred height of 40 gives
    /// 115, raised to 150; 300 gives 375.
    /// </summary>
    public void CheckPopupSize() {
        Canvas.ForceUpdateCanvases();
        float newHeight = Mathf.Max((buttonsContainer.preferredHeight) + 75f, 150f);
        popup.sizeDelta = new Vector2(popup.sizeDelta.x, newHeight);
    }

    /// <summary>
    /// Rebuilds the current menu in place; used after every setting change so dependent buttons
    /// re-evaluate whether they are enabled.
    /// </summary>
    public void RefreshMenu() {
        InstantiateMenuType(menuType);
    }
    /// <summary>
    /// Switches to a menu. Every pooled button is deactivated, then Initialize runs on each, so
    /// only ids that the new menu handles are passed to Setup. The two child-popup menus hide this
    /// popup's content and show the other popup. The title is set after cgEnabled because it
    /// depends on it, and the size is measured last, once all buttons are configured.
    /// </summary>
    public void InstantiateMenuType(Menu type) {
        menuType = type;
        foreach (SettingsButton b in buttons) {
            b.gameObject.SetActive(false);
            Action(b, SettingsButton.ActionType.Initialize);
        }
        // Every menu except the two that hand off to another popup shows this popup's own content.
        if (menuType != Menu.Languages && menuType != Menu.RentavexUpdater) {
            cgEnabled = true;
        } else {
            if (menuType == Menu.Languages) {
                cgEnabled = false;
                PopupsManager.Languages.Show();
            } else if (menuType == Menu.RentavexUpdater) {
                cgEnabled = false;
                RentavexVersionManager.instance.UI.Show();
            }
        }
        UpdateTitle();
        CheckPopupSize();
    }

    /// <summary>
    /// Shortcut to the rich presence singleton whose flags the DiscordRPC menu reads and toggles.
    /// </summary>
    public DiscordRichPresence DRPC {
        get {
            return DiscordRichPresence.instance;
        }
    }

    /// <summary>
    /// Central handler for all buttons: picks a branch by menuType, then button.id, then action
    /// (Initialize sets up the label, type, state value and enabled flag; Click applies the
    /// change). Ids that have no case in the current menu are left untouched except for the
    /// trailing back-button check and RefreshUI, which run for every call.
    /// </summary>
    public void Action(SettingsButton button, SettingsButton.ActionType action) {
        switch (menuType) {
            case Menu.Settings:
                #region Settings

                // Main menu entries: 0 updater, 1 Discord rich presence, 2 language, 3 close after
                // play, 4 auto refresh, 6 about; no id 5 is handled.
                switch (button.id) {

                    case 0: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        RentavexVersionManager.State state = RentavexVersionManager.instance.state;

                                        // Maps the updater state to a marker index: Updated 0,
                                        // Obsolete 1, Unsupported 2; any other state keeps -1, and
                                        // the entry is then set up as a plain button instead of an
                                        // Update-type button.
                                        int subType = -1;
                                        if (state == RentavexVersionManager.State.Updated)
                                            subType = 0;
                                        else if (state == RentavexVersionManager.State.Obsolete)
                                            subType = 1;
                                        else if (state == RentavexVersionManager.State.Unsupported)
                                            subType = 2;

                                        button.Setup(Localization.getRentavexUpdater("rentavexSelfUpdater"), subType == -1 ? SettingsButton.ButtonType.Button : SettingsButton.ButtonType.Update, subType, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        InstantiateMenuType(Menu.RentavexUpdater);
                                    }
                                    break;
                            }
                        }
                        break;
                    case 1: {
                            // After a Discord failure this entry gets neither initialization nor
                            // click handling.
                            if (!discordError)
                                switch (action) {
                                    case SettingsButton.ActionType.Initialize: {
                                            // The state value shows only whether rich presence is
                                            // on; clicking opens the detailed submenu instead of
                                            // toggling.
                                            button.Setup(Localization.getSettings("discordRPC"), SettingsButton.ButtonType.Toggle, DRPC.showRichPresence ? 1 : 0, true);
                                        }
                                        break;
                                    case SettingsButton.ActionType.Click: {
                                            InstantiateMenuType(Menu.DiscordRPC);
                                        }
                                        break;
                                }
                        }
                        break;
                    case 2: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        // Label is passed through FirstToUpper before Setup.
                                        button.Setup(Localization.getSettings("languageSelection").FirstToUpper(), SettingsButton.ButtonType.Button);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        InstantiateMenuType(Menu.Languages);
                                    }
                                    break;
                            }
                        }
                        break;
                    case 3: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("closeAfterPlay"), SettingsButton.ButtonType.Toggle, WindowManager.closeAfterPlay ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        // Flips the flag directly without rebuilding the menu; the
                                        // DiscordRPC playing entries read this flag when that menu
                                        // is next built.
                                        WindowManager.closeAfterPlay = !WindowManager.closeAfterPlay;
                                    }
                                    break;
                            }
                        }
                        break;
                    case 4: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        // Any auto-refresh interval other than 0 shows as on; the
                                        // exact interval is chosen in the AutoRefresh submenu.
                                        button.Setup(Localization.getSettings("autoRefresh"), SettingsButton.ButtonType.Toggle, WindowManager.autoRefresh == 0 ? 0 : 1, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        InstantiateMenuType(Menu.AutoRefresh);
                                    }
                                    break;
                            }
                        }
                        break;
                    case 6: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("about"));
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        // The About dialog receives Show as its callback, which
                                        // reopens the main Settings menu; Cancel then hides this
                                        // popup while the dialog is up.
                                        PopupsManager.Dialog.Show(DialogPopup.Type.About, () => Show());
                                        Cancel();
                                    }
                                    break;
                            }
                        }
                        break;
                }

                #endregion
                break;
            case Menu.DiscordRPC:
                #region DiscordRPC

                // Rich presence options; each enabled flag depends on the options above it, so a
                // child option is greyed out while its parent is off.
                switch (button.id) {
                    case 0: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        try {
                                            // If the check or anything below throws, the catch
                                            // marks Discord as failed and leaves the menu.
                                            bool DiscordIsRunning = DiscordController.DiscordIsRunning;
                                            if (DiscordIsRunning) {
                                                // Reactivates the controller object when Discord is
                                                // found running, so the controller can work once the
                                                // client is up.
                                                if (!DiscordController.instance.gameObject.activeSelf)
                                                    DiscordController.instance.gameObject.SetActive(true);
                                            }
                                            button.Setup(Localization.getSettings("discord_" + (DiscordIsRunning ? "running" : "notRunning")), SettingsButton.ButtonType.TickCross, DiscordIsRunning ? 1 : 0, true);
                                            // Status line only: it shows a tick or cross for
                                            // whether Discord is running and cannot be clicked.
                                            button.button.interactable = false;
                                        } catch (Exception err) {
                                            Debug.LogError("Error while loading Discord Rich Presence settings menu. Returning to previous menu.\nError: " + err.Message + "\n" + err.StackTrace);
                                            discordError = true;
                                            // Back switches to Settings while the outer
                                            // InstantiateMenuType loop is still running, so the
                                            // remaining buttons of that loop are initialized as
                                            // Settings entries and the title and size follow
                                            // Settings.
                                            Back();
                                        }
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        // Unreachable through a normal click because the button
                                        // was made non-interactable, yet it mirrors the toggle
                                        // below.
                                        DRPC.showRichPresence = !DRPC.showRichPresence;
                                        // Each toggle is followed by CheckPrefsLogic and then
                                        // RefreshMenu, so dependent entries pick up the new
                                        // enabled state at once.
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 1: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discordRPC_enabled"), SettingsButton.ButtonType.Toggle, DRPC.showRichPresence ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.showRichPresence = !DRPC.showRichPresence;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 2: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discordRPC_down"), SettingsButton.ButtonType.Toggle, DRPC.displayDownloads ? 1 : 0, DRPC.showRichPresence);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayDownloads = !DRPC.displayDownloads;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 3: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        // Enabled only while both rich presence and download
                                        // display are on.
                                        button.Setup(Localization.getSettings("discordRPC_downInfo"), SettingsButton.ButtonType.Toggle, DRPC.displayDownloadInfo ? 1 : 0, DRPC.showRichPresence && DRPC.displayDownloads);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayDownloadInfo = !DRPC.displayDownloadInfo;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 4: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discordRPC_upd"), SettingsButton.ButtonType.Toggle, DRPC.displayRentavexUpdates ? 1 : 0, DRPC.showRichPresence);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayRentavexUpdates = !DRPC.displayRentavexUpdates;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 5: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discordRPC_updInfo"), SettingsButton.ButtonType.Toggle, DRPC.displayRentavexUpdatesInfo ? 1 : 0, DRPC.showRichPresence && DRPC.displayRentavexUpdates);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayRentavexUpdatesInfo = !DRPC.displayRentavexUpdatesInfo;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 6: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        // Greyed out when the launcher closes after play, since
                                        // the playing options are then disabled.
                                        button.Setup(Localization.getSettings("discordRPC_playing"), SettingsButton.ButtonType.Toggle, DRPC.displayPlaying ? 1 : 0, DRPC.showRichPresence && !WindowManager.closeAfterPlay);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayPlaying = !DRPC.displayPlaying;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 7: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        // Requires rich presence and playing display on and
                                        // close-after-play off.
                                        button.Setup(Localization.getSettings("discordRPC_playTime"), SettingsButton.ButtonType.Toggle, DRPC.displayPlayingInfo ? 1 : 0, DRPC.showRichPresence && DRPC.displayPlaying && !WindowManager.closeAfterPlay);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        DRPC.displayPlayingInfo = !DRPC.displayPlayingInfo;
                                        DRPC.CheckPrefsLogic();
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;

                }

                #endregion
                break;
            case Menu.AutoRefresh:
                #region AutoRefresh

                // Interval choices: ids 0 to 5 map to 0, 1, 5, 10, 30 and 60, and 0 means never.
                // The selected value shows as a toggle that is on and the others as plain buttons,
                // so only one appears checked.
                switch (button.id) {
                    case 0: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 0;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        // Storing the value and rebuilding moves the check mark to
                                        // the clicked entry.
                                        WindowManager.autoRefresh = 0;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 1: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 1;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        WindowManager.autoRefresh = 1;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 2: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 5;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        WindowManager.autoRefresh = 5;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 3: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 10;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        WindowManager.autoRefresh = 10;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 4: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 30;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        WindowManager.autoRefresh = 30;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;
                    case 5: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        int time = 60;
                                        bool check = WindowManager.autoRefresh == time;
                                        button.Setup(GetAutoRefreshText(time), check ? SettingsButton.ButtonType.Toggle : SettingsButton.ButtonType.Button, check ? 1 : 0, true);
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        WindowManager.autoRefresh = 60;
                                        RefreshMenu();
                                    }
                                    break;
                            }
                        }
                        break;

                }

                #endregion
                break;
            case Menu.Discord:
                #region Discord

                // Discord links menu: both entries open an external invite link through the system
                // handler.
                switch (button.id) {
                    case 0: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discord_off"));
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        Application.OpenURL("https://discord.gg/ExampleInviteA");
                                    }
                                    break;
                            }
                        }
                        break;
                    case 1: {
                            switch (action) {
                                case SettingsButton.ActionType.Initialize: {
                                        button.Setup(Localization.getSettings("discord_help"));
                                    }
                                    break;
                                case SettingsButton.ActionType.Click: {
                                        Application.OpenURL("https://discord.gg/ExampleInviteB");
                                    }
                                    break;
                            }
                        }
                        break;
                }

                #endregion
                break;
        }
        // Id 10 is the shared back button of every submenu; Settings and Discord are top-level
        // menus, so id 10 gets no back button there.
        if (menuType != Menu.Settings && menuType != Menu.Discord && button.id == 10) {
            switch (action) {
                case SettingsButton.ActionType.Initialize: {
                        // A state value of -1 is passed as the button's subtype.
                        button.Setup(Localization.getGeneric("back"), SettingsButton.ButtonType.Button, -1, true);
                    }
                    break;
                case SettingsButton.ActionType.Click: {
                        Back();
                    }
                    break;
            }
        }
        // Runs for every button on every action, including ids the current menu ignores.
        button.RefreshUI();
    }

    /// <summary>
    /// Runs every frame while the object is active, including when its content is hidden. Escape
    /// goes back, and in the child-popup menus the popup also goes back as soon as the other popup
    /// is no longer active, which returns the user to Settings.
    /// </summary>
    void Update() {
        if (Keyboard.current[Key.Escape].wasPressedThisFrame || (menuType == Menu.Languages && !PopupsManager.Languages.active) || (menuType == Menu.RentavexUpdater && !RentavexVersionManager.instance.UI.isActive)) {
            Back();
        }
    }

    /// <summary>
    /// Top-level menus close the popup; every submenu returns to the main Settings menu.
    /// </summary>
    public void Back() {
        switch (menuType) {
            case Menu.Settings:
            case Menu.Discord:
                Cancel();
                break;
            default:
                InstantiateMenuType(Menu.Settings);
                break;
        }
    }

    /// <summary>
    /// Title key is the enum name with its first letter lowercased, for example DiscordRPC becomes
    /// "discordRPC" and AutoRefresh "autoRefresh". The settings table is used when it has that row,
    /// otherwise the generic table, and the text is shown upper-case. When the content is hidden
    /// the title is cleared.
    /// </summary>
    public void UpdateTitle() {
        if (cgEnabled) {
            string name = menuType.ToString().ToLower()[0] + menuType.ToString().Substring(1);
            if (Translations.Settings.Instance.rowIDs.Contains(name)) {
                title.text = (Localization.getSettings(name)).ToUpper();
            } else {
                title.text = (Localization.getGeneric(name)).ToUpper();
            }
        } else {
            title.text = "";
        }
    }

    /// <summary>
    /// Rebuilding the menu re-reads every localized label.
    /// </summary>
    public void UpdateTranslations() {
        RefreshMenu();
    }

    public enum Menu {
        Settings,
        DiscordRPC,
        AutoRefresh,
        Languages,
        RentavexUpdater,
        Discord,
    }

    /// <summary>
    /// Label for an auto-refresh interval in minutes: 0 uses the "never" text and 1 the singular
    /// text; any other value fills {min}, so 30 puts "30" in its place.
    /// </summary>
    public static string GetAutoRefreshText(int time) {
        if (time == 0) {
            return Localization.getSettings("autoRefresh_Never");
        } else if (time == 1) {
            return Localization.getSettings("autoRefresh_singular");
        } else {
            return Localization.getSettings("autoRefresh_Time").Replace("{min}", time.ToString());
        }
    }

    /// <summary>
    /// Cached CanvasGroup, looked up on first use by the cg property.
    /// </summary>
    CanvasGroup _cg;
    private CanvasGroup cg {
        get {
            if (_cg == null) {
                _cg = GetComponent<CanvasGroup>();
            }
            return _cg;
        }
    }

    /// <summary>
    /// Hides the popup and reports it closed to PopupsManager.
    /// </summary>
    public void Cancel() {
        active = false;
    }
}
