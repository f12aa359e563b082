/*
 * Shows one modal message box at a time, with a title, a description and a row of option buttons.
 * The content comes either from a fixed set of dialog kinds or from raw text keys. The enum-based
 * Show picks the keys, button colours and Enter action for each kind. It then calls the
 * string-based Show, which stores them, rebuilds the buttons through UpdateTranslations and sizes
 * the window to fit. Keys are looked up in the popup, updater and generic tables in that order,
 * and a key prefixed untranslated_ is shown as written. Cancel clears the keys, hides the object
 * and reports the close to PopupsManager, and every button built by CreateButtonAction runs Cancel
 * before its own action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

public class DialogPopup : MonoBehaviour
{
    /// <summary>
    /// Each value selects a preset in the enum-based Show. Nothing, and any value without a case,
    /// only logs a warning.
    /// </summary>
    public enum Type
    {
        Nothing,
        QuitDownload,
        QuitInstall,
        Uninstall,
        CancelDownload,
        CancelInstall,
        InstallFinish,
        UninstallFinish,
        WaitCloseGame,
        NoFreeSpaceDownload,
        NoFreeSpaceInstall,
        NoFreeSpaceKL,
        Info,
        KnownIssues,
        CrashedInstall,
		About
    }

    public RectTransform window;
    public TMP_Text title;
    public TMP_Text descr;
    public Transform buttonsContainer;
    /// <summary>
    /// Template for every option button. It is skipped when the container's children are destroyed,
    /// and its width sets the window's minimum width.
    /// </summary>
    public GameObject buttonPrefab;
    /// <summary>
    /// Escape closes the popup only while this button is shown. Show turns it on, and only the
    /// WaitCloseGame preset turns it off again.
    /// </summary>
    public Button closeButton;

    //---------------

    public static ColorBlock red =>
    ColorBlockFromColors(new Color32(135, 12, 12, 255),
                         new Color32(173, 53, 53, 255),
                         new Color32(221, 116, 116, 255),
                         new Color32(152, 152, 152, 255));

    /// <summary>
    /// Like red and green, each access builds a fresh ColorBlock, and all three presets share the
    /// same grey disabled colour.
    /// </summary>
    public static ColorBlock blue =>
ColorBlockFromColors(new Color32(12, 120, 135, 255),
                     new Color32(53, 172, 173, 255),
                     new Color32(116, 221, 212, 255),
                     new Color32(152, 152, 152, 255));

    public static ColorBlock green =>
ColorBlockFromColors(new Color32(12, 135, 27, 255),
                     new Color32(53, 173, 58, 255),
                     new Color32(116, 221, 128, 255),
                     new Color32(152, 152, 152, 255));

    /// <summary>
    /// Keys resolved by UpdateTranslations into visible text.
    /// </summary>
    private string titleID;
    private string descrID;
    /// <summary>
    /// Rebuilt on every Show and fired by Enter or numpad Enter in Update.
    /// </summary>
    private UnityEvent enterAction;

    /// <summary>
    /// Cancel empties descrID, so this turns false when the popup closes, including when
    /// UpdateTranslations cancels because descrID matches no table.
    /// </summary>
    public bool isActive => !string.IsNullOrEmpty(descrID);

    /// <summary>
    /// Shortcut for presets that need an action but no info text; it forwards with an empty
    /// infoDescr.
    /// </summary>
    public void Show(Type type, UnityAction action, params OptionButton[] additionalOptions)
    {
        Show(type, "", action, additionalOptions);
    }

    /// <summary>
    /// Presets that need an action or info text log a warning and show nothing when it is missing.
    /// </summary>
    public void Show(Type type, string infoDescr = "", UnityAction action = null, params OptionButton[] additionalOptions)
    {
        switch (type)
        {
            case Type.QuitDownload:
            case Type.QuitInstall:
                // The quit button closes the popup and then calls WindowManager.CloseConfirmed.
                // hasCancel adds a blue cancel button, and Enter only cancels.
                Show(type == Type.QuitDownload ? "quitDownloadingMSG" : "quitInstallingMSG",
                    "quitQuestion",
                    new List<OptionButton>() { new OptionButton("quit", red, CreateButtonAction(WindowManager.CloseConfirmed)) },
                    true,
                    false,
                    Cancel);
                break;

            case Type.Uninstall:
                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"Uninstall\" and no action argument is provided");
                    return;
                }
                // Passing action as the Enter action makes Enter confirm the uninstall, as the red
                // button does.
                Show("uninstallCheck",
                    "uninstall",
                    new List<OptionButton>() { new OptionButton("uninstall", red, CreateButtonAction(action)) },
                    true,
                    false,
                    action);
                break;

            case Type.CancelDownload:
            case Type.CancelInstall:
                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided");
                    return;
                }
                // Both buttons are explicit here, so hasCancel is false, and Enter dismisses
                // without running action.
                Show(type == Type.CancelDownload ? "cancelDownload" : "cancelInstall",
                    "cancel",
                    new List<OptionButton>() { new OptionButton("yes", red, CreateButtonAction(action)), new OptionButton("no", blue, CreateButtonAction(Cancel)) }, 
                    false, 
                    false, 
                    Cancel);
                break;

            case Type.InstallFinish:
            case Type.UninstallFinish:
                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided");
                    return;
                }
                // InstallFinish gets a red button labelled with the cancel key that runs action.
                // UninstallFinish gets no buttons of its own and relies on the one added by
                // hasCancel. In both cases Enter runs action.
                Show(type == Type.InstallFinish ? "installFinish" : "uninstallFinish",
                    type == Type.InstallFinish ? "update" : "uninstall",
                    type == Type.InstallFinish ? new List<OptionButton>() { new OptionButton("cancel", red, CreateButtonAction(action)) } : new List<OptionButton>(),
                    type == Type.UninstallFinish,
                    false,
                    action);
                break;

            case Type.WaitCloseGame:
                // The cancel option carries no action, and Enter does nothing because the enter
                // event gets no listener.
                Show("waitingCloseGame",
                    "",
                    new List<OptionButton>() { new OptionButton("cancel", blue, null, false) },
                    false,
                    false,
                    null);
                // Must follow Show, which turns the close button back on at its end; with it
                // hidden, Escape cannot close this popup.
                closeButton.gameObject.SetActive(false);
                break;

            case Type.NoFreeSpaceDownload:
            case Type.NoFreeSpaceInstall:
            case Type.NoFreeSpaceKL:
                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided");
                    return;
                }
                if (infoDescr == "")
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no information is provided on infoDescr");
                    return;
                }
                // infoDescr carries four newline-separated values for {needed}, {free}, {sub} and
                // {disk}. For example, "12 GB\n3 GB\n9 GB\nD:" puts 12 GB in {needed}, 3 GB in
                // {free}, 9 GB in {sub} and D: in {disk}.
                string[] info = infoDescr.Split('\n');
                if (info.Length != 4)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and an invalid information is provided on infoDescr");
                    return;
                }
                string idPrefix = "untranslated_";
                string ID = "notEnoughSpace";
                // The key suffix is Install, Download or, for NoFreeSpaceKL, Launcher. The text
                // from notEnoughSpaceFree is appended after a newline.
                string message = Localization.getPopup(ID + (type == Type.NoFreeSpaceInstall ? "Install" : (type == Type.NoFreeSpaceDownload ? "Download" : "Launcher")), "").Replace("{needed}", info[0]).Replace("{free}", info[1]) + "\n" + Localization.getPopup("notEnoughSpaceFree", "").Replace("{sub}", info[2]).Replace("{disk}", info[3]);
                // The prefix makes UpdateTranslations show the already translated text as is.
                // Buttons come only from additionalOptions, copied into a new list.
                Show(idPrefix + message, "notEnoughSpace", new List<OptionButton>(additionalOptions), false, false, action);
                break;

            case Type.Info:
                if (infoDescr == "")
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"Info\" and no information is provided on infoDescr");
                    return;
                }
                // infoDescr itself is the description key, so it may be a table key or an
                // untranslated_ string. hasAccept appends an OK button.
                Show(infoDescr,
                "",
                new List<OptionButton>(additionalOptions),
                false,
                true,
                Cancel);
                break;

            case Type.KnownIssues:

                if (infoDescr == "")
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no data is provided on infoDescr");
                    return;
                }

                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided");
                    return;
                }

                // Line endings are normalized first so that splitting on '\n' alone works, and the
                // limit of 3 keeps any further newlines inside the text. For "A\nB\nline1\nline2",
                // the title key is knownIssues_titleA, insideID is B and the text is
                // "line1\nline2". With only two lines, insideID becomes "unavailable" and the
                // second line is the text.
                string[] infoSplit = infoDescr.Replace("\r\n", "\n").Replace("\n\r", "\n").Split(new char[] { '\n' }, 3);
                string titleID = infoSplit[0];
                string insideID = infoSplit.Length > 2 ? infoSplit[1] : "unavailable";
                string text = infoSplit[infoSplit.Length > 2 ? 2 : 1];
                string before = Localization.getPopup("knownIssues_contentBefore", "");
                string after =  Localization.getPopup("knownIssues_contentAfter_" + insideID, "");
                // TextMeshPro rich-text tags set the issue text off with a highlight, margin and
                // font. styleAfter closes font, mark and margin in reverse order.
                string styleBefore = "<line-height=150%>\r\n<line-height=100%><margin=5><mark=#FFFF00 padding=\"40,40,50,30\"><font=\"Primus SDF\">";
                string styleAfter = "</font></mark></margin><line-height=150%>\r\n<line-height=100%>";

                // The body is prebuilt and marked untranslated_. The changelog button keeps its
                // text unmodified and runs action, while the OK button only closes.
                Show("untranslated_" + before + styleBefore + text + styleAfter + after,
                "knownIssues_title" + titleID,
                new List<OptionButton>() { new OptionButton("knownIssues_changelog", green, CreateButtonAction(action), OptionButton.TextMode.DoNotModify), new OptionButton("ok", blue, CreateButtonAction(Cancel)) },
                false,
                false,
                Cancel);
                break;

            case Type.CrashedInstall:
                if (action == null)
                {
                    Debug.LogWarning("DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided");
                    return;
                }
                // Buttons come only from additionalOptions, and Enter runs action.
                Show("crashedInstallMsg",
                    "crashedInstallTitle",
                    new List<OptionButton>(additionalOptions),
                    false,
                    false,
                    action);
                break;

            case Type.About:
				// The title is built here from the generic title text and the current version, so
				// it is passed as untranslated_. The changelog button opens a web page, and OK
				// closes and then runs action, while Enter only closes.
				Show("about_content",
				("untranslated_<u><b>" + Localization.getGeneric("title", "") + " " + RentavexVersionManager.instance.currentVersion.niceNumber(true) + "</b></u>\n[ build " + RentavexVersionManager.instance.currentVersion.num4 + " ]"),
                new List<OptionButton>() { new OptionButton("about_changelog", green, CreateButtonAction(delegate
                {
                    Application.OpenURL("https://changelog.example/about");
                }), OptionButton.TextMode.DoNotModify), new OptionButton("ok", blue, CreateButtonAction(action)) },
                false,
                false,
                Cancel);
                break;
            case Type.Nothing:
            default:
                Debug.LogWarning("DialogPopup.Show(Type type) error: \"type\" argument is invalid: " + type);
                return;
        }
    }

    /// <summary>
    /// Show stores the caller's list itself and then modifies it, and Cancel swaps in an empty
    /// list.
    /// </summary>
    private List<OptionButton> options = new List<OptionButton>();

    /// <summary>
    /// Opens the popup with raw keys. The keys and options are stored before UpdateTranslations
    /// builds the buttons, and the buttons must exist before their widths are summed below.
    /// </summary>
    public void Show(string _descrID, string _titleID = "", List<OptionButton> _options = null, bool hasCancel = false, bool hasAccept = false, UnityAction _enterAction = null)
    {
        gameObject.SetActive(true);
        titleID = _titleID;
        descrID = _descrID;
        options = _options;
        PopupsManager.OnPopupOpened();
        if (options == null) options = new List<OptionButton>();
        // Null entries, for example from a params array, are dropped before buttons are built.
        options.RemoveAll(item => item == null);

        if (hasCancel)
            options.Add(new OptionButton("cancel", blue, CreateButtonAction(Cancel)));

        if (hasAccept)
            options.Add(new OptionButton("ok", blue, CreateButtonAction(Cancel), OptionButton.TextMode.ToUpper));

        // A new event is built each time, so listeners from the previous popup do not carry over.
        enterAction = new UnityEvent();
        if(_enterAction != null)
        {
            enterAction.AddListener(_enterAction);
            // Cancel is added after the given action so Enter also closes the popup, unless the
            // action already is Cancel, which would then run twice.
            if(_enterAction != new UnityAction(Cancel))
                enterAction.AddListener(Cancel);
        }
        
        UpdateTranslations();
        
        //adjust width of the window
        float minWidth = 2 * buttonPrefab.GetComponent<RectTransform>().sizeDelta.x;
        // Width is a fixed 130.2 margin, plus the larger of the buttons' total width and two
        // prefab widths, plus one spacing per gap with at least one gap. With a 100-wide prefab,
        // spacing 10 and three 100-wide buttons: 130.2 + max(300, 200) + 2 × 10 = 450.2.
        float buttonWidth = 0;
        foreach(OptionButton o in options)
            buttonWidth += o.assignedButton.GetComponent<RectTransform>().sizeDelta.x;

        window.sizeDelta = new Vector2(130.2f + Mathf.Max(buttonWidth, minWidth) + ((float)Mathf.Max(options.Count, 2) - 1) * buttonsContainer.GetComponent<HorizontalLayoutGroup>().spacing, window.sizeDelta.y);
        // Forces a layout pass so that descr.preferredHeight below reflects the new width.
        Canvas.ForceUpdateCanvases();
        
        //adjust height of the window
        float titleGap = title.gameObject.activeSelf ? 20 + title.preferredHeight : 0;
        // Height is the description's preferred height plus the title gap, with a floor of 56 plus
        // the gap. Subtracting sizeDelta.y adds back the space the description's rect gives up
        // when that value is negative. For example, preferred 200, sizeDelta.y -40 and a hidden
        // title give max(56, 240) = 240.
        window.sizeDelta = new Vector2(window.sizeDelta.x, Mathf.Max(56 + titleGap, -((RectTransform)descr.transform).sizeDelta.y + descr.preferredHeight + titleGap));

        //normalize 
        int iter = 3;
        // While the window overflows the screen, the minimum widens to iter prefab widths, from 3
        // up to 13, so the text wraps into fewer lines. The loop stops early once the widened
        // window would itself exceed the screen width, keeping the last size.
        while((window.sizeDelta.y >= Screen.height || window.sizeDelta.x >= Screen.width) && iter <= 13)
        {
            //adjust width
            minWidth = iter * buttonPrefab.GetComponent<RectTransform>().sizeDelta.x;
            float newWidth = 130.2f + Mathf.Max(buttonWidth, minWidth) + ((float)Mathf.Max(options.Count, iter) - 1) * buttonsContainer.GetComponent<HorizontalLayoutGroup>().spacing;
            if (newWidth > Screen.width)
                break;

            window.sizeDelta = new Vector2(newWidth, window.sizeDelta.y);
            Canvas.ForceUpdateCanvases();

            window.sizeDelta = new Vector2(window.sizeDelta.x, Mathf.Max(56 + titleGap, -((RectTransform)descr.transform).sizeDelta.y + descr.preferredHeight + titleGap));
            iter++;
        }

        //update the height of the title
        title.GetComponent<RectTransform>().sizeDelta = new Vector2(title.GetComponent<RectTransform>().sizeDelta.x, title.preferredHeight);

        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Escape acts as the close button and is ignored while that button is hidden. Enter and numpad
    /// Enter fire the Enter action set by Show.
    /// </summary>
    private void Update()
    {
        if(Keyboard.current[Key.Escape].wasPressedThisFrame)
            if (closeButton.gameObject.activeSelf)
                Cancel();
        if (Keyboard.current[Key.Enter].wasPressedThisFrame || Keyboard.current[Key.NumpadEnter].wasPressedThisFrame)
            enterAction.Invoke();
    }

    /// <summary>
    /// Runs from Show and can be called again to refresh the text for the current keys and rebuild
    /// the buttons.
    /// </summary>
    public void UpdateTranslations()
    {
        // Lookup order is Popups, then UpdaterManagerTexts, then Generic, then the untranslated_
        // prefix. Translated titles are upper-cased, prefixed ones are shown as written, and a
        // title matching none is hidden.
        if (!string.IsNullOrEmpty(titleID) && Translations.Popups.Instance.rowIDs.Contains(titleID))
        {
            title.text = Localization.getPopup(titleID, "").ToUpper();
            title.gameObject.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(titleID) && Translations.UpdaterManagerTexts.Instance.rowIDs.Contains(titleID))
        {
            title.text = Localization.getUpdaterManager(titleID, "").ToUpper();
            title.gameObject.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(titleID) && Translations.Generic.Instance.rowIDs.Contains(titleID))
        {
            title.text = Localization.getGeneric(titleID, "").ToUpper();
            title.gameObject.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(titleID) && titleID.StartsWith("untranslated_"))
        {
            title.text = titleID.Substring("untranslated_".Length);
            title.gameObject.SetActive(true);
        }
        else
        {
            title.gameObject.SetActive(false);
        }

        if (!string.IsNullOrEmpty(descrID) && Translations.Popups.Instance.rowIDs.Contains(descrID))
        {
            descr.text = Localization.getPopup(descrID, "");
        }
        else if (!string.IsNullOrEmpty(descrID) && Translations.UpdaterManagerTexts.Instance.rowIDs.Contains(descrID))
        {
            descr.text = Localization.getUpdaterManager(descrID, "");
        }
        else if (!string.IsNullOrEmpty(descrID) && Translations.Generic.Instance.rowIDs.Contains(descrID))
        {
            descr.text = Localization.getGeneric(descrID, "");
        }
        else if (!string.IsNullOrEmpty(descrID) && descrID.StartsWith("untranslated_"))
        {
            descr.text = descrID.Substring("untranslated_".Length);
        }
        else
        {
            // A description that resolves to nothing closes the popup, and the buttons are not
            // rebuilt.
            descr.text = "";
            Cancel();
            return;
        }

        HorizontalLayoutGroup hl = buttonsContainer.GetComponent<HorizontalLayoutGroup>();

        // The layout group is off while children are replaced and turned back on afterwards, so it
        // lays out only the new set.
        hl.enabled = false;
        foreach(Transform t in buttonsContainer.GetComponentsInChildren<Transform>())
        {
            // Skips the container, which GetComponentsInChildren also returns, and the template,
            // so it can be cloned again.
            if(t != buttonsContainer && t != buttonPrefab.transform)
                Destroy(t.gameObject);
        }

        // One clone of the template per option, named after its text key. Setup receives the
        // clone's Button before it is made visible.
        foreach(OptionButton option in options)
        {
            GameObject go = Instantiate(buttonPrefab, buttonsContainer);
            go.name = option.textID;
            Button button = go.GetComponent<Button>();
            option.Setup(button);
            go.SetActive(true);
        }
        hl.enabled = true;
    }

    /// <summary>
    /// Also the first listener of every button and the default Enter action. Clearing descrID makes
    /// isActive false.
    /// </summary>
    public void Cancel()
    {
        titleID = "";
        descrID = "";
        options = new List<OptionButton>();
        gameObject.SetActive(false);
        PopupsManager.OnPopupClosed();
    }

    /// <summary>
    /// Cancel is added before the action, so the popup is already closed and cleared when the
    /// action runs, and an action that opens another popup is not undone. A null action leaves a
    /// button that only closes.
    /// </summary>
    public Button.ButtonClickedEvent CreateButtonAction(UnityAction action)
    {
        return new Button.ButtonClickedEvent().CreateEvent(Cancel).CreateEvent(action);
    }

    /// <summary>
    /// Starts from Unity's default block so that its other fields keep their defaults, and only the
    /// four state colours change.
    /// </summary>
    public static ColorBlock ColorBlockFromColors(Color32 normal,Color32 highlighted,Color32 pressed,Color32 disabled)
    {
        ColorBlock cb = ColorBlock.defaultColorBlock;
        cb.normalColor = normal;
        cb.highlightedColor = highlighted;
        cb.pressedColor = pressed;
        cb.disabledColor = disabled;

        return cb;
    }
}
