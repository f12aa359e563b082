/*
 * Keeps the launcher window sized and titled, tracks the UpdaterManagers it is told about, and
 * decides whether quitting may go ahead. Managers join a static list through RegisterManager.
 * Their callbacks drive the taskbar progress and overlay through UpdateTaskBar, and set a
 * background-running flag that RefreshRunInBackground gathers during a frame and LateUpdate
 * applies. Quit requests from the window buttons and from the application's wantsToQuit event both
 * pass the same busy check. A confirmed close cancels pending work and sets a static flag that
 * lets the next check pass. Each focused frame, Update also handles title refresh, periodic or F5
 * refreshes, two log key sequences and a few early frames of resolution correction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Handles window configuration (position, size, on top, transparency...), and quit confirmation.
/// This is a singleton.
/// </summary>
public class WindowManager : MonoBehaviour {
    /// <summary>
    /// Minimum interval between automatic refreshes
    /// </summary>
    public static int _autoRefresh = 10;
    /// <summary>
    /// Minimum interval between automatic refreshes
    /// </summary>
    public static int autoRefresh {
        get {
            return _autoRefresh;
        }
        // Each assignment is persisted under AutoRefreshTime, so the assignment in Awake writes
        // the loaded value straight back.
        set {
            _autoRefresh = value;
            PlayerPrefs.SetInt("AutoRefreshTime", value);
        }
    }

    static bool _closeAfterPlay = false;
    public static bool closeAfterPlay {
        get {
            return _closeAfterPlay;
        }
        // Persists the flag as 1 or 0. Turning it on also switches off the playing info on the
        // rich presence instance when one exists, while turning it off leaves that setting alone.
        set {
            _closeAfterPlay = value;
            PlayerPrefs.SetInt("CloseAfterPlay", value ? 1 : 0);
            if (value && DiscordRichPresence.instance) {
                DiscordRichPresence.instance.displayPlayingInfo = false;
            }
        }
    }

    /// <summary>
    /// Registered managers, filled only by RegisterManager; CheckCanClose, CantCloseCode and the
    /// taskbar helpers read this list.
    /// </summary>
    static List<UpdaterManager> ums = new List<UpdaterManager>();

    public static void CloseConfirmed() {
        // This local array shadows the static list and comes from a scene search, so managers that
        // were never registered are cancelled too.
        UpdaterManager[] ums = Transform.FindObjectsOfType<UpdaterManager>();
        foreach (UpdaterManager um in ums) {
            // A manager reporting No is left running; the others are stopped according to what
            // they are busy with.
            if (um.canClose != UpdaterManager.YesNo.No) {
                if (um.canClose == UpdaterManager.YesNo.Yes) um.CancelDownload();
                else if (um.canClose == UpdaterManager.YesNo.ReadyForInstall) um.CancelInstallation();
                else um.Cancel();
            }
        }
        // Set before Close so that both Close and the later wantsToQuit callback (CheckQuit) let
        // the quit through.
        skipCanClose = true;
        Close();
    }
    static bool skipCanClose = false;

    /// <summary>
    /// Holding left Shift bypasses the busy check; otherwise a busy launcher shows the quit dialog
    /// instead of quitting.
    /// </summary>
    public static void Close() {
        if (CheckCanClose() || Keyboard.current[Key.LeftShift].isPressed || skipCanClose) Application.Quit();
        else PromptQuitPopup();
    }

    public static void Minimize() {
    }

    /// <summary>
    /// Looks all opened UpdaterManagers to see if they are downloading content or not.<br/>
    /// If the launcher has pending downloads, the popup is shown, otherwise it closes.
    /// </summary>
    public bool CheckQuit() {
        // Used as the wantsToQuit handler, so returning false cancels the application's quit and
        // leaves the popup on screen.
        if (CheckCanClose() || Keyboard.current[Key.LeftShift].isPressed || skipCanClose) return true;
        else {
            PromptQuitPopup();
            return false;
        }
    }

    public static void PromptQuitPopup() {
        // When the highest busy code is 1 the download prompt is shown; any other code gives the
        // install prompt.
        if (CantCloseCode() == 1) {
            PopupsManager.Dialog.Show(DialogPopup.Type.QuitDownload);
        } else {
            PopupsManager.Dialog.Show(DialogPopup.Type.QuitInstall);
        }
    }

    public void CallClose() {
        Close();
    }
    public void CallMinimize() {
        Minimize();
    }
    public void OpenURL(string _url) {
        Application.OpenURL(_url);
    }

    /// <summary>
    /// Adds an UpdaterManager to the list of UMs
    /// </summary>
    /// <param name="um">UpdaterManager to add</param>
    public static void RegisterManager(UpdaterManager um) {
        // The duplicate guard keeps listeners from being attached twice, which would double each
        // taskbar update.
        if (!ums.Contains(um)) {
            ums.Add(um);
            um.updateStateCallback.AddListener(delegate (UpdaterManager.State s) { RefreshRunInBackground(s); });
            um.gameChangedCallback.AddListener(delegate () { UpdateTaskBar(); });
            // Changing into Installing does not refresh the taskbar here; download data updates
            // and other state changes do.
            um.updateStateCallback.AddListener(delegate (UpdaterManager.State s) { if (s != UpdaterManager.State.Installing) UpdateTaskBar(); });
            um.updateDownloadDataCallback.AddListener(delegate () { UpdateTaskBar(); });
            um.playStateChangedCallback.AddListener(delegate (bool b) { UpdateTaskBar(); });
        }
    }

    /// <summary>
    /// Checks if any UpdaterManager can close or not
    /// </summary>
    /// <returns>If all UpdaterManagers can close or not</returns>
    public static bool CheckCanClose() {
        bool canClose = true;
        
        // The version manager alone can block closing, even with no registered managers.
        if (!RentavexVersionManager.instance.canClose) canClose = false;
        foreach (UpdaterManager um in ums) if (um.canClose != UpdaterManager.YesNo.No) canClose = false;

        return canClose;
    }

    public static int CantCloseCode() {
        int canClose = UpdaterManager.YesNo.No;

        // Keeps the highest canClose value among busy managers and returns No when none are busy,
        // so the strongest reason wins.
        foreach (UpdaterManager um in ums) if (um.canClose != UpdaterManager.YesNo.No && um.canClose > canClose) canClose = um.canClose;

        return canClose;
    }

    public TMP_Text title;
    public TMP_Text credits;
    public void UpdateTranslations() {
        // Ctrl plus Shift held together shows the untrimmed version number; with no keyboard the
        // short form is used.
        bool showFullVersion = Keyboard.current != null ? (Keyboard.current[Key.LeftCtrl].isPressed || Keyboard.current[Key.RightCtrl].isPressed) && (Keyboard.current[Key.LeftShift].isPressed || Keyboard.current[Key.RightShift].isPressed) : false;
        
        if (title != null && RentavexVersionManager.instance != null) {
            title.text = Localization.getGeneric("title") + " v." + RentavexVersionManager.instance.currentVersion.niceNumber(!showFullVersion);
            // Toggling the layout group between forced canvas updates makes it rebuild, so the
            // parent fits the new title width.
            Canvas.ForceUpdateCanvases();
            title.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
            Canvas.ForceUpdateCanvases();
            title.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;
            Canvas.ForceUpdateCanvases();
        }
        if (credits != null)
            credits.text = Localization.getGeneric("credits");
    }

    private void CheckKeySequences() {
        // Sequence progress is only evaluated on frames where some key went down.
        if (Keyboard.current.anyKey.wasPressedThisFrame) {
            Key[] sequenceWanted = {
                Key.UpArrow,Key.UpArrow,
                Key.DownArrow,Key.DownArrow,
                Key.LeftArrow,Key.RightArrow,Key.LeftArrow,Key.RightArrow,
                Key.B, Key.A
            };
            Key[] sequenceWanted2 = {
                Key.LeftArrow,Key.LeftArrow,
                Key.RightArrow,Key.RightArrow,
                Key.UpArrow,Key.DownArrow,Key.UpArrow,Key.DownArrow,
                Key.A, Key.B
            };

            // A correct key advances the position and any other key resets it to 0. For example,
            // Up, Up, Up fails at the third press because Down was expected, and that press does
            // not count as a new start.
            if (Keyboard.current[sequenceWanted[logPos]].wasPressedThisFrame) {
                logPos++;
                if (logPos >= sequenceWanted.Length) {
                    logPos = 0;

                    Logger.SaveLog();

                    string processName = "nautilus";
                    string args = "\"{path}\"";

                    // The link id carries the process name and the quoted path argument, with its
                    // quotes doubled, after a process_ prefix.
                    PopupsManager.Dialog.Show(DialogPopup.Type.Info,
                        "untranslated_<b><u>LOG SAVED TO DESKTOP</u></b>\n\n" +
                        "It is likely that you had an error and the developers told you to do this.\n\n" +
                        "Please contact them through Discord (channel <b>#rentavex</b> at <u><link=\"https://chat.example/invite\">the community server" + "</link></u>)\n\n" +
                        "The log is in your desktop, in the file <b><u><link=\"process_" + processName + " " + args.Replace("\"", "\"\"") + "\">" + Logger.logFileName + "</link></u></b>.",
                        null, new OptionButton("untranslated_Show file in explorer", DialogPopup.green, new Button.ButtonClickedEvent().CreateEvent(delegate () {
                            // Runs the same process with the {path} placeholder replaced by the
                            // saved log's path.
                            System.Diagnostics.Process.Start(processName, args.Replace("{path}", Logger.logFilePath));
                        }), OptionButton.TextMode.FirstToUpper, true)
                    );
                }
            } else {
                logPos = 0;
            }

            // The second sequence is tracked independently, so one key press can advance or reset
            // both.
            if (Keyboard.current[sequenceWanted2[logPos2]].wasPressedThisFrame) {
                logPos2++;
                if (logPos2 >= sequenceWanted.Length) {
                    logPos2 = 0;

                    Logger.CopyLog();

                    PopupsManager.Dialog.Show(DialogPopup.Type.Info,
                        "untranslated_<b><u>LOG COPIED TO CLIPBOARD</u></b>\n\n" +
                        "It is likely that you had an error and the developers told you to do this.\n\n" +
                        "Please contact them through Discord (channel <b>#rentavex</b> at <u><link=\"https://chat.example/invite\">the community server" + "</link></u>)\n\n"+
                        "The log is <b>in your clipboard</b>, you just need to <b>paste it</b> to send it.",
                        null, new OptionButton("untranslated_Copy again", DialogPopup.green, new Button.ButtonClickedEvent().CreateEvent(delegate () {
                            Logger.CopyLog();
                        }), OptionButton.TextMode.FirstToUpper, true)
                    );
                }
            } else {
                logPos2 = 0;
            }
        }
    }

    /// <summary>
    /// Positions reached in each key sequence; they persist across frames until a wrong key or a
    /// completed sequence resets them.
    /// </summary>
    int logPos = 0;
    int logPos2 = 0;

    private void Update() {
        // Nothing, including the resolution fix countdown, advances while the window is unfocused.
        if (!windowHasFocus) return;

        // Pressing or releasing either modifier rebuilds the title so that the full or short
        // version follows Ctrl+Shift.
        if (Keyboard.current[Key.LeftCtrl].wasPressedThisFrame || Keyboard.current[Key.RightCtrl].wasPressedThisFrame || Keyboard.current[Key.LeftShift].wasPressedThisFrame || Keyboard.current[Key.RightShift].wasPressedThisFrame ||
            Keyboard.current[Key.LeftCtrl].wasReleasedThisFrame || Keyboard.current[Key.RightCtrl].wasReleasedThisFrame || Keyboard.current[Key.LeftShift].wasReleasedThisFrame || Keyboard.current[Key.RightShift].wasReleasedThisFrame
        ) UpdateTranslations();

        // autoRefresh counts minutes: with 10, a refresh fires once more than ten minutes have
        // passed since the last one. A value of 0 leaves only F5.
        if (Keyboard.current[Key.F5].wasPressedThisFrame || (autoRefresh > 0 && DateTime.Now.Subtract(lastRefresh) > new TimeSpan(0, autoRefresh, 0))) {
            CallRefresh();
        }

        CheckKeySequences();

        // During the first five focused frames, the window is forced back to the default size if
        // the platform changed it.
        if (screenFixAttempts > 0) {
            screenFixAttempts--;
            int width = (int)defaultRect.width;
            int height = (int)defaultRect.height;
            // Differences of up to 5 pixels per side are tolerated; fullscreen always triggers the
            // correction.
            if (Mathf.Abs(Screen.width - width) > 5 || Mathf.Abs(Screen.height - height) > 5 || Screen.fullScreen) {
                Debug.Log("Fixing wrong screen width/height #" + (6-screenFixAttempts) + ": " + Screen.width + "x" + Screen.height);
                Screen.SetResolution(width, height, false);
            }
        }
    }

    private void LateUpdate() {
        // Applies the combined result once per frame and then clears both flags, so the next frame
        // starts from false.
        if (refreshRunInBackground) {
            Application.runInBackground = mustRunInBackground;
            mustRunInBackground = false;
            refreshRunInBackground = false;
        }
    }

    static bool refreshRunInBackground = false;
    static bool mustRunInBackground = false;
    public static void RefreshRunInBackground(UpdaterManager.State s) {
        // Once any update in this frame has asked for background running, later updates in the
        // same frame cannot clear it.
        if (!refreshRunInBackground || refreshRunInBackground && !mustRunInBackground) {
            // Importante que todos los que se refreskan estos valores fuera del tickrate sean en LateUpdate, si no se quedan para siempre en true
            mustRunInBackground = s == UpdaterManager.State.Connecting || s == UpdaterManager.State.Downloading || s == UpdaterManager.State.Installing;
        }
        refreshRunInBackground = true;
    }

    /// <summary>
    /// Asks for all the translation tags to be refreshed
    /// </summary>
    public static void CallRefresh() {
        // Resetting the timestamp here means a manual refresh also delays the next automatic one.
        lastRefresh = DateTime.Now;
        // Every Transform's GameObject receives Refresh on all of its components;
        // DontRequireReceiver keeps objects without that method from raising errors.
        var objects = UnityEngine.Object.FindObjectsOfType<Transform>();
        foreach (var o in objects) {
            o.SendMessage("Refresh", options: SendMessageOptions.DontRequireReceiver);
        }
    }

    private static DateTime lastRefresh = DateTime.Now;

    /// <summary>
    /// Resets the framerate in the launcher
    /// </summary>
    public static void ResetFrameRate() {
        Application.targetFrameRate = 30;
    }

    void OnApplicationFocus(bool focus) {
        UpdateTranslations();
        // The background is brighter while focused and darker when not.
        background.color = focus ? new Color32(53, 53, 53, 255) : new Color32(18, 18, 18, 255);
        windowHasFocus = focus;
        // The taskbar is refreshed on focus changes because Downloaded managers only count toward
        // progress while unfocused.
        UpdateTaskBar();
    }
    public static bool windowHasFocus { get; private set; } = true;

    #region Background
    public static WindowManager _instance;
    public static WindowManager instance {
        get {
            // Found lazily on first use and cached, so it still works before this object's Awake.
            if (!_instance) {
                _instance = FindObjectOfType<WindowManager>();
            } return _instance;
        }
    }

    #endregion

    public Button minimize;
    public Button close;

    #region Init

    /// <summary>
    /// Number of remaining frames in which Update checks and corrects the window size.
    /// </summary>
    int screenFixAttempts = 5;
    void Awake() {
        // Both loads go through the property setters, so they also persist the values and apply
        // the rich presence side effect.
        autoRefresh = PlayerPrefs.GetInt("AutoRefreshTime", 10);
        closeAfterPlay = PlayerPrefs.GetInt("CloseAfterPlay", 0) == 1;

        // Routes platform quit requests, such as closing the window, through CheckQuit.
        Application.wantsToQuit += CheckQuit;
        ResetFrameRate();


        AwakeContinued();
    }

    void Start() {
        UpdateTranslations();
        // Slashes are normalised to backslashes on both sides so the Desktop containment test
        // compares like with like. The warning is skipped once the user has dismissed it
        // permanently.
        if (
            !Application.dataPath.Replace("/", "\\").Contains(Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Replace("/","\\"))
            &&
            PlayerPrefs.GetInt("non_desktop", 0) == 0
        ) PopupsManager.Dialog.Show("linux_desktopWarning", "unix_desktopWarning_title", new List<OptionButton> {
            new OptionButton("unix_desktopWarning_dontShowAgain", DialogPopup.green, PopupsManager.Dialog.CreateButtonAction(delegate () {
                // Stores the dismissal so later starts skip the warning.
                PlayerPrefs.SetInt("non_desktop", 1);
            }), OptionButton.TextMode.FirstToUpper, true)
        }, hasCancel: false, _enterAction: PopupsManager.Dialog.Cancel);
    }

    #endregion

    Rect _defaultRect;
    public Rect defaultRect {
        get {
            // The size is computed once and cached; default(Rect) marks it as not yet computed.
            if (_defaultRect == default(Rect)) {
                int defaultWidth = 1024;
                int defaultHeight = 480;
                int bigPadding = 80;
                int smallPadding = 80;

                int maxMult = 4;
                int minMult = 2;

                int width = 0;
                int height = 0;

                Resolution resolution = Screen.currentResolution;
                // Uses the largest whole multiple of 1024x480 that fits inside the screen minus 80
                // pixels, capped at 4. For a 2560x1440 screen, 2480x1360 fits a multiple of 2 but
                // not 3, giving 2048x960.
                if (resolution.width - bigPadding >= defaultWidth && resolution.height - smallPadding >= defaultHeight) {
                    int tmpMult = 1;
                    tmpMult = 1; while (resolution.width - bigPadding >= tmpMult * defaultWidth && resolution.height - smallPadding >= tmpMult * defaultHeight) tmpMult++; // Math.floor
                    tmpMult--; tmpMult = Mathf.Clamp(tmpMult, 1, maxMult);
                    width = defaultWidth * tmpMult;
                    height = defaultHeight * tmpMult;
                } else {
                    int tmpMult = 1;
                    // Divides the base size until it fits, capped at 2. For an 800x600 screen, 720
                    // is less than 1024, so the divisor becomes 2 and the size 512x240.
                    tmpMult = 1; while (resolution.width - bigPadding < defaultWidth / tmpMult || resolution.height - smallPadding < defaultHeight / tmpMult) tmpMult++; // Math.ceil
                    tmpMult = Mathf.Clamp(tmpMult, 1, minMult);
                    width = defaultWidth / tmpMult;
                    height = defaultHeight / tmpMult;
                }
                // The final size always stays between half and four times the base size.
                width = Mathf.Clamp(width, defaultWidth/minMult, defaultWidth*maxMult);
                height = Mathf.Clamp(height, defaultHeight/minMult, defaultHeight*maxMult);

                // Centres the window on the current screen resolution, using integer division.
                Rect defaultRect = new Rect(resolution.width / 2 - width / 2, resolution.height / 2 - height / 2, width, height);
                _defaultRect = defaultRect;
                Debug.Log("Launcher resolution set to: " + defaultRect.width + "x" + defaultRect.height);
            }
            return _defaultRect;
        }
    }

    static (TaskbarProgressBarState state, ulong global, ulong max) GetGlobalProgress() {
        TaskbarProgressBarState state = TaskbarProgressBarState.Normal;
        ulong global = 0;
        ulong max = 0;

        foreach (UpdaterManager um in ums) {
            // Each counted manager adds a share out of 100. Downloading fills its first half and
            // installing its second half, so 40% downloaded adds 20 and 60% installed adds 80.
            if (um.state == UpdaterManager.State.Connecting) {
                max++;
                global += (ulong)um.downloadPercentage;
            } else if (um.state == UpdaterManager.State.Downloading) {
                // Shows a paused bar while a dialog is open and the current step has not started.
                if (PopupsManager.Dialog.isActive && um.downloadPercentage == 0) state = TaskbarProgressBarState.Paused;
                max++;
                global += ((ulong)um.downloadPercentage/2);
            } else if (um.state == UpdaterManager.State.Installing) {
                if (PopupsManager.Dialog.isActive && um.downloadPercentage == 0) state = TaskbarProgressBarState.Paused;
                max++;
                global += 50 + ((ulong)um.downloadPercentage / 2);
            } else if (um.state == UpdaterManager.State.Downloaded) {
                // Finished downloads count as full only while the window is unfocused.
                if (!windowHasFocus) {
                    max++;
                    global += 100;
                }
            } else if (um.state == UpdaterManager.State.Error) {
                max++;
                global += 100;
                state = TaskbarProgressBarState.Error;
            }
        }

        // With nothing to report the bar is hidden, and a max of 1 avoids a zero total.
        if (max == 0) return (TaskbarProgressBarState.NoProgress, 0, 1);
        // A total of exactly max*100 shows a full bar. Otherwise the value is scaled by 0.9 and
        // offset by 5: with the two managers above, 100 becomes 95 out of 200.
        if (global == max * 100) return (state, 1, 1);
        else return (state, 5 + (ulong)((float)global*0.9f), max*100);
    }

    static (Texture2D, string) GetGlobalBadge() {
        Texture2D image = null;
        string name = "";
        
        foreach (UpdaterManager um in ums) {
            // A downloading or installing manager replaces any earlier pick, while a playing one
            // is taken only if nothing has been picked yet. With no match the result is null and
            // an empty name.
            if (um.state == UpdaterManager.State.Downloading || um.state == UpdaterManager.State.Installing || (um.isPlaying && image == null)) {
                image = um.iconImage.sprite.texture;
                name = um.game.ToString();
            }
        }

        return (image, name);
    }

    /// <summary>
    /// Updates task bar progress bar and icon overlay
    /// </summary>
    public static void UpdateTaskBar() {
        // Recomputes both the progress bar and the overlay icon from the current manager states
        // every time it is called.
        var (state, n, max) = GetGlobalProgress();
        WindowIconTools.SetProgress(state, n, max);
        var (image, name) = GetGlobalBadge();
        WindowIconTools.SetOverlayIcon(image, name);
    }

    void AwakeContinued() {
        // Applies the computed default size in windowed mode, and the Update fix checks it again
        // over the next frames.
        Screen.SetResolution((int)defaultRect.width, (int)defaultRect.height, false);

        // The in-window close, minimize and drag controls start hidden.
        close.gameObject.SetActive(false);
        minimize.gameObject.SetActive(false);
        drag.SetActive(false);
        popupBkgDrag.SetActive(false);
    }

    public GameObject drag;
    public GameObject popupBkgDrag;
    public Image background;

    public void InitDrag() {
        // Only logs a warning; no dragging happens on this path.
        Debug.LogWarning("INIT DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }

    public void DragWindow() {
        Debug.LogWarning("DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }

    public void EndDrag() {
        Debug.LogWarning("END DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }
}
