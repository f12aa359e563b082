/*
 * Drives one side-bar button whose TypeButton decides its icon, colours, tooltip and the target it
 * opens. GetCurrentLink turns the type, the current game and the updater state into a web address,
 * a local folder path, an "internal_" command, or an empty string. Refresh greys out and disables
 * the button while that string is empty. Start wires the button to the nearest UpdaterManager so
 * it refreshes when the game changes and, for folder buttons, when the updater state changes.
 * Reload reruns Start, and OnDestroy removes the old listeners first so they are not added twice.
 * Link opens the target: internal commands open popups, and non-web targets are treated as folders
 * that are created if missing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

/// <summary>
/// Each child component below is found once on first access and cached in its backing field.
/// </summary>
public class SideButton : MonoBehaviour {
    Button _button;
    private Button button {
        get {
            if (_button == null) {
                _button = GetComponent<Button>();
            }
            return _button;
        }
    }
    TMP_Text _text;
    private TMP_Text text {
        get {
            if (_text == null) {
                _text = GetComponentInChildren<TMP_Text>();
            }
            return _text;
        }
    }
    Image _image;
    /// <summary>
    /// Main icon on the child named "Images"; it stays null if that child is missing.
    /// </summary>
    private Image image {
        get {
            if (_image == null) {
                Transform imagesObj = transform.Find("Images");
                if (imagesObj)
                    _image = imagesObj.GetComponent<Image>();
            }
            return _image;
        }
    }
    Image _smallImage;
    private Image smallImage {
        get {
            if (_smallImage == null) {
                // Reads image first, so a button without an "Images" child fails here.
                Transform smImg = image.transform.Find("Small");
                if (smImg)
                    _smallImage = smImg.GetComponent<Image>();
            }
            return _smallImage;
        }
    }
    Button _tooltipButton;
    private Button tooltipButton {
        get {
            if (_tooltipButton == null) {
                Transform tooltipObj = transform.Find("Tooltip");
                if (tooltipObj)
                    _tooltipButton = tooltipObj.GetComponent<Button>();
            }
            return _tooltipButton;
        }
    }
    CanvasGroup _cg;
    private CanvasGroup cg {
        get {
            if (_cg == null) {
                _cg = GetComponent<CanvasGroup>();
            }
            return _cg;
        }
    }

    public UpdaterManager updaterManager;
    public TypeButton typeButton;

    /// <summary>
    /// Enum name with its first letter lowercased, for example InstallationFolder becomes
    /// "installationFolder"; it is used as the localization key, the icon file suffix and the
    /// tooltip key prefix.
    /// </summary>
    public string typeStr {
        get {
            return typeButton.ToString()[0].ToString().ToLower() + typeButton.ToString().Substring(1);
        }
    }

    /// <summary>
    /// Reactivates the button and reruns its whole setup; Start removes the earlier listeners
    /// first, so repeated reloads do not stack subscriptions.
    /// </summary>
    public void Reload() {
        gameObject.SetActive(true);
        Start();
    }

    public void UpdateTranslations() {
        if (text) {
            text.text = Localization.getGeneric(typeStr);
        }
        // Language buttons show the flag of the current language, so the icon changes along with
        // the text.
        if (typeButton == TypeButton.Language) {
            image.sprite = LanguagesPopup.GetFlag(Localization.language);
        }
    }

    void Start() {
        // A parent UpdaterManager overrides any manager assigned in the inspector; with neither,
        // the button has no game context and GetCurrentLink works with Game.Nothing.
        UpdaterManager mgr = this.gameObject.GetComponentInParent<UpdaterManager>();
        smallImage.sprite = null;

        if (mgr != null)
            updaterManager = mgr;

        OnDestroy(); // the listeners of an earlier Start (Reload) go first
        if (updaterManager != null)
            updaterManager.gameChangedCallback.AddListener(Refresh);

        // Only folder buttons need state changes, because their path is withheld while downloading
        // or installing.
        if (updaterManager != null)
            if (typeButton == TypeButton.InstallationFolder
               || typeButton == TypeButton.SavedDataFolder
               || typeButton == TypeButton.PluginsFolder)
                updaterManager.updateStateCallback.AddListener(RefreshOnState);

        switch (typeButton) {
            case TypeButton.Changelog:
            case TypeButton.Website:
            case TypeButton.Discord:
            case TypeButton.Youtube:
            case TypeButton.Forum:
            case TypeButton.Facebook:
            case TypeButton.Reddit:
                // Social link icons are loaded by name, with typeStr as the suffix.
                image.sprite = Resources.Load<Sprite>("ButtonIcons/Left/socialNetworkIcon_" + typeStr);
                break;
            case TypeButton.InstallationFolder:
                smallImage.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIconInstalled");
                image.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIcon");
                break;
            case TypeButton.SavedDataFolder:
                smallImage.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIconSaves");
                image.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIcon");
                break;
            case TypeButton.PluginsFolder:
                smallImage.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIconLapi");
                image.sprite = Resources.Load<Sprite>("ButtonIcons/Right/folderIcon");
                break;
            case TypeButton.Language:
                image.sprite = LanguagesPopup.GetFlag(Localization.language);
                break;
            case TypeButton.Options:
                image.sprite = Resources.Load<Sprite>("ButtonIcons/Right/Gear");
                break;
        }

        smallImage.gameObject.SetActive(smallImage.sprite != null);

        // Changelog uses one accent colour for its icon and text; every other type shares the
        // default colours.
        image.color = typeButton == TypeButton.Changelog ? new Color32(74, 228, 255, 255) : new Color32(204, 202, 173, 255);
        text.color = typeButton == TypeButton.Changelog ? new Color32(74, 228, 255, 255) : new Color32(140, 159, 153, 255);

        // The tooltip button appears only when the popups table has a "<typeStr>_tooltip" row.
        tooltipButton.gameObject.SetActive(Translations.Popups.Instance.rowIDs.Contains(typeStr + "_tooltip"));

        RectTransform txtRes = text.GetComponent<RectTransform>();
        // With a tooltip the label shifts left (x 15 instead of 22.5) and narrows (width offset
        // -70 instead of -55) to make room for it.
        txtRes.localPosition = tooltipButton.gameObject.activeSelf ? new Vector3(15f, 0f, 0f) : new Vector3(22.5f, 0f, 0f);
        txtRes.anchoredPosition = tooltipButton.gameObject.activeSelf ? new Vector2(15f, 0f) : new Vector2(22.5f, 0f);
        txtRes.sizeDelta = tooltipButton.gameObject.activeSelf ? new Vector2(-70f, -16f) : new Vector2(-55f, -16f);

        UpdateTranslations();

        Refresh();
    }

    /// <summary>
    /// Buttons without a CanvasGroup are never dimmed. Otherwise an empty link disables the button
    /// and sets its alpha to 0.4.
    /// </summary>
    public void Refresh() {
        if (cg) {
            bool on = GetCurrentLink() != "";

            cg.interactable = on;
            cg.alpha = on ? 1f : 0.4f;
        }
    }

    /// <summary>
    /// Adapter so the state callback, which passes the new state, can reuse Refresh.
    /// </summary>
    void RefreshOnState(UpdaterManager.State s) { Refresh(); }

    void OnDestroy() {
        if (updaterManager != null) {
            updaterManager.gameChangedCallback.RemoveListener(Refresh);
            updaterManager.updateStateCallback.RemoveListener(RefreshOnState);
        }
    }

    /// <summary>
    /// Falls back to Game.Nothing when no manager is set.
    /// </summary>
    public string GetCurrentLink() {
        Game game = Game.Nothing;
        if (updaterManager != null) {
            game = updaterManager.game;
        }
        return GetCurrentLink(game, typeButton, updaterManager);
    }

    /// <summary>
    /// Resolves the target for a type and game; "" means no target. The changelog, forum and social
    /// page buttons only have links for the two named games, the website only for one, and any
    /// other game gets "". The Discord button opens the links menu by default and a direct invite
    /// for one game.
    /// </summary>
    public static string GetCurrentLink(Game game, TypeButton typeButton, UpdaterManager updaterManager = null) {
        switch (typeButton) {
            case TypeButton.Changelog:
                if (game == Game.IFSCL) {
                    return "https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID_1/";
                } else if (game == Game.LyokoConquerors) {
                    return "https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID_2";
                }
                break;


            case TypeButton.Website:
                // The French localization uses a different subdomain from every other language.
                var subDomain = Localization.language == "fr" ? "www" : "en";

                if (game == Game.IFSCL) {
                    return "http://" + subDomain + ".fansite.example/ifscl";
                }

                break;
            case TypeButton.Discord:
                if (game == Game.IFSCL) {
                    return "internal_discordLinks";
                } else if (game == Game.LyokoConquerors) {
                    return "https://discord.gg/ExampleInviteA";
                }
                return "internal_discordLinks";
            case TypeButton.Youtube:
                return "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID";
            case TypeButton.Forum:
                if (game == Game.IFSCL) {
                    return "http://forum.fansite.example/viewtopic.php?p=1001";
                } else if (game == Game.LyokoConquerors) {
                    return "http://forum.fansite.example/viewtopic.php?p=1002";
                }
                break;
            case TypeButton.Facebook:
                if (game == Game.IFSCL) {
                    return "https://www.facebook.com/examplegamepage1";
                } else if (game == Game.LyokoConquerors) {
                    return "https://www.facebook.com/examplegamepage2";
                }
                break;
            case TypeButton.Reddit:
                return "https://www.reddit.com/r/example/comments/example/example_fangames/";
            case TypeButton.InstallationFolder:
                // Folder paths are withheld without a manager and while a download or install is
                // running, which disables the button for that time.
                if (updaterManager == null) return "";
                if (updaterManager.state == UpdaterManager.State.Downloading
                    || updaterManager.state == UpdaterManager.State.Installing) return "";

                return updaterManager.GetGamePath();
            case TypeButton.SavedDataFolder:
                if (updaterManager == null) return "";
                if (updaterManager.state == UpdaterManager.State.Downloading
                    || updaterManager.state == UpdaterManager.State.Installing) return "";

                return updaterManager.GetSavedDataPath();
            case TypeButton.PluginsFolder:
                if (updaterManager == null) return "";
                if (updaterManager.state == UpdaterManager.State.Downloading
                    || updaterManager.state == UpdaterManager.State.Installing) return "";

                return updaterManager.GetPluginsPath();
            case TypeButton.Language:
                return "internal_language";
            case TypeButton.Options:
                return "internal_options";
        }
        return "";
    }

    public void OnClick() {
        Link(GetCurrentLink());
    }

    public void OnTooltipClick() {
        if (typeButton == TypeButton.PluginsFolder) {
            // The plugins tooltip uses "untranslated_" with the already localized text. A red
            // warning is appended when the game path is known but no plugins path is found, and
            // the dialog gets an extra option that opens an invite link.
            PopupsManager.Dialog.Show(DialogPopup.Type.Info, "untranslated_" + Localization.getPopup(typeStr + "_tooltip") + ((updaterManager != null && !String.IsNullOrEmpty(updaterManager.GetGamePath()) && String.IsNullOrEmpty(updaterManager.GetPluginsPath())) ? "\n<color=red>" + Localization.getPopup(typeStr + "_tooltip_unavGame") + "</color>" : ""), null, new OptionButton("pluginsFolder_discord", DialogPopup.green, PopupsManager.Dialog.CreateButtonAction(delegate () {
                Application.OpenURL("https://discord.gg//ExampleInviteC");
            })));
            return;
        }
        // Other tooltips pass only the key for the dialog to look up.
        PopupsManager.Dialog.Show(DialogPopup.Type.Info, typeStr + "_tooltip");
    }

    /// <summary>
    /// Empty or whitespace links do nothing. An "internal_" prefix is 9 characters long, so
    /// "internal_options" gives the command "options". Unknown commands are ignored, and targets
    /// not starting with "http" are treated as folders, created if missing and then opened.
    /// </summary>
    void Link(string link) {
        Debug.Log("Link clicked: " + typeButton + ": " + link);
        if (!string.IsNullOrEmpty(link.Trim())) {
            if (link.Trim().StartsWith("internal_")) {
                // Each known command opens its popup and returns before any URL handling.
                switch (link.Trim().Substring(9)) {
                    case "discordLinks":
                        PopupsManager.Settings.ShowDiscord();
                        return;
                    case "language":
                        PopupsManager.Languages.Show();
                        return;
                    case "options":
                        PopupsManager.Settings.Show();
                        return;
                }
                return;
            }
            // Folder targets are created before opening so the system opener has an existing
            // folder to show.
            if (!(link.StartsWith("http") || link.StartsWith("https")) && !Directory.Exists(link)) {
                Directory.CreateDirectory(link);
            }
            Application.OpenURL(link.Trim());
        }
    }
    public enum TypeButton {
        Nothing,
        Changelog,
        Website,
        Discord,
        Youtube,
        Forum,
        Facebook,
        Reddit,
        InstallationFolder,
        SavedDataFolder,
        PluginsFolder,
        Language,
        Options,
    }
}
