/*
 * Manages one launcher panel for the selected game, from checking its state through download,
 * install, repair and uninstall. Initialize resets everything and starts coroutines: one maps the
 * shared OnlineDataRetriever result to the panel's State, and others read the installed version,
 * saved-data path and images from files under the game folder. Assigning state fires
 * updateStateCallback, which re-evaluates buttons. DownloadUpdate runs DownloadRoutine to write a
 * zip beside the game folder. StateInstalling then records a PlayerPrefs pending key and starts
 * Install, which switches between the main thread and a background thread with the CielaSpike
 * Ninja jumps. Extraction progress crosses threads through downloadPercentage_threadSafe, which
 * Update copies into the progress bar each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using CielaSpike;
using Ionic.Zip;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Directory = System.IO.Directory;

/// <summary>
/// A scene component that uses its serialized UI references from Awake, Start, Initialize and
/// Update without null checks, so every reference must be assigned in the inspector.
/// </summary>
public class UpdaterManager : MonoBehaviour
{

    #region Declarations

    // State
    public enum State
    {
        // No connection / Connecting / Unavailable / Unavailable Permissions
        NoConnexion, Connecting, Unavailable, UnavPerms,
        // Uninstalled / Installed & Updated / Installed & Obsolete
        // Downloading = Downloading (not resumable) / Installing = Unzipping
        Uninstalled, Updated, Obsolete, Downloading, Installing,
        // Downloaded or downloading (resumable) / Newer than server side
        Downloaded, Newer,
        // Error
        Error,
        // Rentavex version is unsupported
        KLUnsupported,
        // Maintenance mode
        MaintenanceMode,
    }
    /// <summary>
    /// A concrete subclass of the generic UnityEvent so listeners receive a typed State. It fires
    /// on every assignment to state, even when the value does not change.
    /// </summary>
    public class StateEvent : UnityEvent<State> { }
    
    // Bool
    public class BoolEvent : UnityEvent<bool> { }
    
    // canClose values
    public static class YesNo { public const int No = 0, Yes = 1, ReadyForInstall = 2; }
    
    // Events
    public UnityEvent gameChangedCallback         = new UnityEvent();
    /// <summary>
    /// Start adds a listener here that calls RefreshButtons, so button visibility follows every
    /// state assignment.
    /// </summary>
    public StateEvent updateStateCallback         = new StateEvent();
    /// <summary>
    /// Fires on every set of downloadPercentage, including once per frame while downloading and
    /// whenever Update clamps the bar. The free-space loops also fire it.
    /// </summary>
    public UnityEvent updateDownloadDataCallback  = new UnityEvent();
    /// <summary>
    /// Fired by isPlaying only when the running result flips, and by Play right after launching the
    /// executable.
    /// </summary>
    public BoolEvent  playStateChangedCallback    = new BoolEvent();
    
    // App state
    public State _state                = State.Connecting;
    /// <summary>
    /// This is the backing field for game. Assigning through the property instead triggers the icon
    /// reload, Initialize and gameChangedCallback.
    /// </summary>
    private Game _game;
    
    /// <summary>
    /// Set to true once online data for this game has been obtained. Initialize clears it, and
    /// Update uses it to decide whether to re-run Initialize when the version manager becomes
    /// unsupported.
    /// </summary>
    public bool checkDone;
    /// <summary>
    /// Blocks a second DownloadUpdate from starting another routine. It is cleared by Initialize
    /// and at the end of a successful DownloadRoutine.
    /// </summary>
    public bool downloadingSetup;
    /// <summary>
    /// Stops StateInstalling from starting Install twice. It is set before Install starts and
    /// cleared when Install finishes, fails or is rolled back.
    /// </summary>
    public bool installationLaunched;
    /// <summary>
    /// Holds the last value computed by isPlaying. While it is true, Update re-polls the process
    /// list every 5 seconds so the callback fires when the game exits.
    /// </summary>
    private bool wasPlaying;
    /// <summary>
    /// The time of the last poll made by Update, compared against the 5 second interval.
    /// </summary>
    private DateTime lastPlayingCheck;
    
    // Game data
    public Version currentVersion      = new Version(0);
    
    // Game info
    private static DriveInfo _gameDrive;
    /// <summary>
    /// The entry for the current game taken from OnlineData. It is null until getOnlineVersionData
    /// obtains it and is reset to null by Initialize. A crash-resume can replace it with an empty
    /// OnlineDataGame.
    /// </summary>
    public  OnlineDataGame   onlineData;
    
    // Patch mode
    public bool patchMode;
    /// <summary>
    /// The value -1 means no patch. An index means onlineData.patches[patchId]. The value -2 marks
    /// a resumed patch install whose index was not saved, and RefreshButtons treats it as not
    /// downloadable.
    /// </summary>
    public int  patchId = -1;
    
    // Events
    private float downloadPercentage_threadSafe;
    
    // Download
    public UnityWebRequest downloadUWR;
    /// <summary>
    /// The bytes received so far. DownloadRoutine updates it each frame and CalculateRemainingTime
    /// divides by it.
    /// </summary>
    public long            downloadBytes;
    /// <summary>
    /// Taken just before the request is sent, so the elapsed time excludes the size query and the
    /// free-space popups.
    /// </summary>
    public DateTime        downloadStart;
    /// <summary>
    /// Recomputed each frame by CalculateRemainingTime. It is zero until 5% of the download is done
    /// or when the expected size is unknown.
    /// </summary>
    public TimeSpan        timeRemaining;
    
    // Progress
    public DateTime installStart;
    
    // Error
    public string errorCode;
    
    // Zip decompression
    protected Task             task;
    
    // Password
    private string pass = "";
    
    // Refreshing on failure
    private float refreshCountdown = 5f;
    
    // Game choice
    public GameTabController gameSwitchTabs;
    
    // General
    public  UnityEngine.UI.Image      progressBar;
    public  UnityEngine.UI.Button     refreshButton;
    public  UnityEngine.UI.Button     playButton;
    public  OptionsCarrousel  optionsCarrousel;
    public  KnownIssuesManager knownIssuesButton;
    
    // Texts
    private TMP_Text refreshText;
    /// <summary>
    /// Both label references are looked up in Start from the button children. UpdateTranslations
    /// must not run before that.
    /// </summary>
    private TMP_Text playText;
    
    // Icons
    public UnityEngine.UI.Image                 loadIcon;
    public UnityEngine.UI.Image                 titleImage;
    public UnityEngine.UI.Image                 iconImage;
    /// <summary>
    /// Reloaded by Initialize and by getOnlineVersionData once the trailer picture is available.
    /// </summary>
    public TrailerButton        trailerButton;

    // Description
    public TMP_Text gameDescription;

    #endregion

    #region Properties
    
    // Selected game
    public State state
    {
        get => _state;
        // Notifies on every set, not only on changes. Code paths that reassign the same state
        // therefore still make listeners such as RefreshButtons run again.
        set
        {
            _state = value;
            updateStateCallback.Invoke(value);
        }
    }
    public Game game
    {
        get => _game;
        set
        {
            // Reselecting the current game does nothing. A real change reloads the bundled images,
            // restarts every check through Initialize and then notifies listeners, in that order,
            // so listeners see the reset state.
            if (_game != value) {
                _game = value;
                ReloadDefaultIcons();
                Initialize();
                gameChangedCallback.Invoke();
            }
        }
    }
    /// <summary>
    /// Used in paths, process names and the PendingInstallation_ PlayerPrefs key. For example,
    /// IFSCL gives the key PendingInstallation_IFSCL.
    /// </summary>
    public string gameName => game.ToString();
    /// <summary>
    /// Refused while a download or install is running, that is while canClose is not No. The name
    /// must match a Game enum name exactly. If it does not, an error is logged and the game stays
    /// the same. Translations are refreshed in both cases because the description text depends on
    /// the game.
    /// </summary>
    public void SwitchTo(string newGameName)
    {
        if (canClose != YesNo.No) return;

        Game newGame = Game.Nothing;
        if (!Enum.TryParse(newGameName, out newGame))
            Debug.LogError("Trying to set a wrong game as parameter");
        else
            game = newGame;
        
        UpdateTranslations();
    }
    
    // Close warning
    public int canClose => state == State.Downloading ? YesNo.Yes : state == State.Installing ? YesNo.ReadyForInstall : YesNo.No;
    
    // Installation location
    public bool gameInstalled
    {
        // Counts as installed only when both the game folder and the saLoc directory exist. A
        // folder without saLoc is reported as not installed.
        get
        {
            if (!Directory.Exists(gamePath)) return false;
            
            return Directory.Exists(saLoc);
        }
    }

    // Game running check
    public bool isPlaying
    {
        get
        {
            // Processes are matched first by name and then by the full executable path with
            // backslashes normalized to slashes, so a copy of the game started from another folder
            // does not count. Any exception, for example when reading MainModule fails, gives
            // false.
            bool running = false;
            string processName = game.ToString() + ".x86_64";
            try
            {
                foreach (Process proc in Process.GetProcessesByName(processName))
                {
                    if (proc != null && proc.MainModule != null && proc.MainModule.FileName != null && proc.MainModule.FileName.Replace("\\", "/") == exePath.Replace("\\", "/"))
                    {
                        running = true;
                    }
                }
            }
            catch { running = false; }

            // Reading this property has a side effect: when the result differs from the previous
            // read, it records the new value and fires playStateChangedCallback.
            if (running != wasPlaying)
            {
                wasPlaying = running;
                playStateChangedCallback.Invoke(running);
            }

            return running;
        }
    }
    /// <summary>
    /// Games live in an app folder beside the parent of Application.dataPath. With dataPath
    /// /opt/L/Launcher_Data and the game IFSCL, this gives /opt/L/app/IFSCL.
    /// </summary>
    public string gamePath => Directory.GetParent(Application.dataPath).FullName + Path.DirectorySeparatorChar + "app"
                                                                                 + Path.DirectorySeparatorChar + gameName;
    /// <summary>
    /// Continuing that example, this gives /opt/L/app/IFSCL/IFSCL.x86_64. The same file name,
    /// without the folder, is the process name isPlaying looks for.
    /// </summary>
    public string exePath => gamePath + Path.DirectorySeparatorChar + gameName + ".x86_64";
    /// <summary>
    /// A path under the game folder made of the game name plus a decoded suffix. gameInstalled
    /// requires it to exist, and getVersion and updateIcon read their files from it.
    /// </summary>
    public string saLoc => gamePath + Path.DirectorySeparatorChar + game + Decrypt.Destlit("QO{a}1lxdl$hGr>BwiOzx5");
    /// <summary>
    /// Set only by getVersion from a file the game ships. It stays empty when that file is missing,
    /// before the read completes, and after Initialize.
    /// </summary>
    public string SavedDataPath  { get; private set; }
    /// <summary>
    /// Empty whenever SavedDataPath is empty. Otherwise it is the LyokoAPI_UserFile entry inside
    /// that folder.
    /// </summary>
    public string LAPIPath => SavedDataPath == "" ? "" : SavedDataPath + Path.DirectorySeparatorChar + "LyokoAPI_UserFile";
    
    // Drive
    public static DriveInfo gameDrive
    {
        // Cached in a static field for the whole process. A path rooted at a slash can sit on any
        // mounted volume, so the code walks from the data folder upward. At each level it looks
        // for a drive whose root equals that folder, and the deepest match ends the walk. For
        // example, /media/usb/L/Launcher_Data matches /media/usb if it is mounted. If nothing
        // matches, the walk stops at / and the drive rooted there is used. A drive-letter root
        // maps directly.
        get
        {
            if (_gameDrive == null)
            {
                var dir = new DirectoryInfo(Application.dataPath);
                // Get partition using DriveInfo
                var rootDir = dir.Root.FullName;
                if (rootDir.StartsWith("\\") || rootDir.StartsWith("/"))
                {
                    var currDir = dir;
                    while (_gameDrive == null && !string.IsNullOrEmpty(currDir.FullName) && currDir.FullName != "\\" && currDir.FullName != "/")
                    {
                        foreach (var drive in DriveInfo.GetDrives())
                            if (drive.RootDirectory.FullName == currDir.FullName)
                                _gameDrive = drive;

                        currDir = currDir.Parent;
                    }

                    if (_gameDrive == null)
                        foreach (var drive in DriveInfo.GetDrives())
                            if (drive.RootDirectory.FullName == currDir.FullName)
                                _gameDrive = drive;
                }
                else _gameDrive = new DriveInfo(rootDir);
            }
            return _gameDrive;
        }
    }
    /// <summary>
    /// Read from the drive on every access, so the retry loops in DownloadRoutine and Install see
    /// space the user has just freed.
    /// </summary>
    public long freeSpace => gameDrive.AvailableFreeSpace;
    /// <summary>
    /// The archive sits beside the game folder, for example /opt/L/app/IFSCL.zip. Moving the folder
    /// to _old therefore leaves the zip in place.
    /// </summary>
    public string zipPath    => gamePath + ".zip";
    
    /// <summary>
    /// The value is stored only in the progress bar as fillAmount from 0 to 1, so setting 42 stores
    /// 0.42 and reading gives back 42. Because it touches a Unity object, it is set only from the
    /// main thread, and the extraction thread writes downloadPercentage_threadSafe instead.
    /// </summary>
    public float  downloadPercentage {
        get => progressBar.fillAmount * 100;
        set
        {
            progressBar.fillAmount = value / 100;
            updateDownloadDataCallback.Invoke();
        }
    }

    #endregion
    
    /// <summary>
    /// Reads two small files under saLoc through file URIs with UnityWebRequest. Each file is
    /// requested with one extension and, on a 404 response code, with a second one. If both version
    /// requests return 404, the game is marked Uninstalled and the saved-data path is not read.
    /// </summary>
    IEnumerator getVersion()
    {
        string dataFile = new Uri(saLoc + Decrypt.Destlit("jjntJ")).AbsoluteUri;
        var www = new UnityWebRequest(dataFile + Decrypt.Destlit(" o{a"));
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SendWebRequest();

        yield return new WaitUntil(() => www.isDone);

        if (www.responseCode == 404L)
        {
            www.Dispose();
            www = new UnityWebRequest(dataFile + Decrypt.Destlit(" \u007Fba"));

            www.downloadHandler = new DownloadHandlerBuffer();
            www.SendWebRequest();

            yield return new WaitUntil(() => www.isDone);

            if (www.responseCode == 404L)
            {
                www.Dispose();
                state = State.Uninstalled;
                yield break;
            }
        }
        
        // Newlines become dots before parsing, so a file whose lines are 1, 2 and 0 is read as
        // 1.2.0.
        currentVersion = Version.CreateFromFullNumber(www.downloadHandler.text.Replace("\n", "."));
        www.Dispose();
        // The state is recomputed as soon as the local version is known, before the saved-data
        // path arrives.
        SetStateWithOnlineData();

        var pathFile = new Uri(saLoc + Decrypt.Destlit("jjntL")).AbsoluteUri;
        var wwwP = new UnityWebRequest(pathFile + Decrypt.Destlit(" o{a"));
        wwwP.downloadHandler = new DownloadHandlerBuffer();
        wwwP.SendWebRequest();

        yield return new WaitUntil(() => wwwP.isDone);

        if (wwwP.responseCode == 404L)
        {
            wwwP.Dispose();
            wwwP = new UnityWebRequest(pathFile + Decrypt.Destlit(" \u007Fba"));

            wwwP.downloadHandler = new DownloadHandlerBuffer();
            wwwP.SendWebRequest();

            yield return new WaitUntil(() => wwwP.isDone);

            if (wwwP.responseCode == 404L)
            {
                wwwP.Dispose();
                // A missing path file leaves SavedDataPath empty, which also empties LAPIPath and
                // GetSavedDataPath.
                SavedDataPath = "";
                yield break;
            }
        }

        // The path is normalized by turning backslashes into slashes, trimming whitespace and
        // outer slashes, and then using the platform separator. For example, Saves\Game/ becomes
        // Saves/Game on Linux.
        SavedDataPath = wwwP.downloadHandler.text.Replace('\\', '/').Trim().Trim('/').Replace('/', Path.DirectorySeparatorChar);
        wwwP.Dispose();
        
        // Bracketed Environment.SpecialFolder names are expanded with GetFolderPath. For example,
        // [ApplicationData]/X becomes the path returned for ApplicationData followed by /X.
        var enums = Enum.GetNames(typeof(Environment.SpecialFolder));
        foreach (var entry in enums)
            if (SavedDataPath.Contains("[" + entry + "]"))
                SavedDataPath = SavedDataPath.Replace("[" + entry + "]", Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), entry)));
        
        // Fired again even though state did not change, so listeners can pick up the new
        // SavedDataPath.
        updateStateCallback.Invoke(state);
    }

    /// <summary>
    /// Loads two images from saLoc, an icon and a title, and tries a second extension for each on a
    /// 404. When both attempts fail for an image, ReloadDefaultIcons puts back only that image's
    /// bundled sprite, using argument 1 for the icon and 2 for the title.
    /// </summary>
    IEnumerator updateIcon()
    {
        bool icon = true, title = true;
        
        string dataFile = new Uri(saLoc + Decrypt.Destlit("jjnt")).AbsoluteUri;
        var www = new UnityWebRequest(dataFile + Decrypt.Destlit("G%~th"));
        www.downloadHandler = new DownloadHandlerTexture();
        www.SendWebRequest();

        yield return new WaitUntil(() => www.isDone);

        if (www.responseCode == 404L)
        {
            www.Dispose();
            www = new UnityWebRequest(dataFile + Decrypt.Destlit("G%j{{"));
            www.downloadHandler = new DownloadHandlerTexture();
            www.SendWebRequest();

            yield return new WaitUntil(() => www.isDone);

            if (www.responseCode == 404L)
            {
                ReloadDefaultIcons(1);
                icon = false;
            }
        }
        
        
        var www2 = new UnityWebRequest(dataFile + Decrypt.Destlit("Z%~th"));
        www2.downloadHandler = new DownloadHandlerTexture();
        www2.SendWebRequest();

        yield return new WaitUntil(() => www2.isDone);

        if (www2.responseCode == 404L)
        {
            www2.Dispose();
            www2 = new UnityWebRequest(dataFile + Decrypt.Destlit("Z%j{{"));
            www2.downloadHandler = new DownloadHandlerTexture();
            www2.SendWebRequest();

            yield return new WaitUntil(() => www2.isDone);

            if (www2.responseCode == 404L)
            {
                ReloadDefaultIcons(2);
                title = false;
            }
        }


        if (icon && www != null)
        {
            // The texture is rebuilt with mipmaps from the raw bytes with LoadImage, which resizes
            // it to the image's actual size. It is then wrapped in a sprite that uses the target
            // Image's own pivot.
            Texture2D tex = ((DownloadHandlerTexture) www.downloadHandler).texture;
            Texture2D t   = null;
            if (tex != null)
            {
                t = new Texture2D(tex.width, tex.height, tex.format, true);
                t.LoadImage(www.downloadHandler.data);
            }
            
            if (t != null)
                iconImage.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), iconImage.GetComponent<RectTransform>().pivot);
        }
        
        
        if (title && www2 != null)
        {
            Texture2D tex = ((DownloadHandlerTexture) www2.downloadHandler).texture;
            Texture2D t   = null;
            if (tex != null)
            {
                t = new Texture2D(tex.width, tex.height, tex.format, true);
                t.LoadImage(www2.downloadHandler.data);
            }
            
            if (t != null)
                titleImage.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), titleImage.GetComponent<RectTransform>().pivot);
        }
        www.Dispose();
        www2.Dispose();
    }

    /// <summary>
    /// Reuses the shared OnlineDataRetriever result when it has already been obtained. Otherwise it
    /// starts a fetch, unless another caller is already connecting, and waits until the retriever
    /// leaves Connecting. The retriever's outcome then becomes this panel's state.
    /// </summary>
    IEnumerator getOnlineVersionData()
    {
        if (OnlineDataRetriever.state != OnlineDataRetriever.State.Obtained)
        {
            if (OnlineDataRetriever.state != OnlineDataRetriever.State.Connecting)
                OnlineDataRetriever.Initialize();
            
            yield return new WaitUntil(() => OnlineDataRetriever.state != OnlineDataRetriever.State.Connecting);
        }
        
        switch (OnlineDataRetriever.state)
        {
            case OnlineDataRetriever.State.NoConnexion:
                state = State.NoConnexion;
                break;

            case OnlineDataRetriever.State.Obtained:
                var data = OnlineData.Get(game);
                // When the data set has no entry for this game, the result is an Error with a
                // message rather than Unavailable.
                if (data == null)
                {
                    errorCode = gameName + " build not found on the downloaded data.";
                    state = State.Error;
                    downloadPercentage = 0;
                    yield break;
                }
                onlineData = data;
                
                if (onlineData.trailerPic != null)
                    trailerButton.Reload();
                else
                {
                    // Fields of onlineData can arrive after the main data. Each such block builds
                    // a one-shot handler that reacts to one field name and then removes itself.
                    // The handler starts as a no-op so the variable is assigned before the lambda
                    // that captures it. Removing the variable removes the whole combined delegate.
                    UnityAction<string> updateTrailerPic = (type) => { };
                    updateTrailerPic += (type) =>
                    {
                        if (type == "trailerPic")
                        {
                            trailerButton.Reload();
                            data.onDataUpdate -= updateTrailerPic;
                        }
                    };
                    onlineData.onDataUpdate += updateTrailerPic;
                }
                
                // A size of 0 means the size is not known yet. When it arrives, the state callback
                // is fired again so size-dependent display refreshes.
                if (onlineData.downloadSize == 0)
                {
                    UnityAction<string> updateDownloadSize = (type) => { };
                    updateDownloadSize += (type) =>
                    {
                        if (type == "downloadSize")
                        {
                            updateStateCallback.Invoke(state);
                            data.onDataUpdate -= updateDownloadSize;
                        }
                    };
                    onlineData.onDataUpdate += updateDownloadSize;
                }
                
                // Each patch with an unknown size adds its own handler for the same field name.
                // One patches.downloadSize update therefore fires the state callback once for each
                // waiting patch before they all unsubscribe.
                if (onlineData.patches != null)
                    foreach (PatchData patch in onlineData.patches)
                        if (patch.downloadSize == 0)
                        {
                            UnityAction<string> updatePatchesDownloadSize = (type) => { };
                            updatePatchesDownloadSize += (type) =>
                            {
                                if (type == "patches.downloadSize")
                                {
                                    updateStateCallback.Invoke(state);
                                    data.onDataUpdate -= updatePatchesDownloadSize;
                                }
                            };
                            onlineData.onDataUpdate += updatePatchesDownloadSize;
                        }

                if (onlineData.knownIssues != null)
                    if (currentVersion == Version.CreateFromNumbers(0, 0, 0, 0) || onlineData.knownIssues.Get(currentVersion) == null)
                    {
                        UnityAction<string> updateKnownIssues = (type) => { };
                        updateKnownIssues += (type) =>
                        {
                            if (type == "knownIssues")
                            {
                                CheckKnownIssues();
                                data.onDataUpdate -= updateKnownIssues;
                            }
                        };
                        onlineData.onDataUpdate += updateKnownIssues;
                    }
                
                // Marking the check as done comes before SetStateWithOnlineData. Update relies on
                // this flag when deciding whether to re-run Initialize.
                checkDone = true;
                SetStateWithOnlineData();
                break;
            
            case OnlineDataRetriever.State.Error:
                errorCode = OnlineDataRetriever.errorCode;
                state     = State.Error;
                break;
                
            case OnlineDataRetriever.State.MaintenanceMode:
                state = State.MaintenanceMode;
                break;
        }
    }

    /// <summary>
    /// Takes the full-build URL, or the selected patch's URL in patch mode. The literal value cl.fr
    /// marks a build that is not downloaded here: the browser opens a download page in French or
    /// English and the panel is reset. A blank URL resets the panel and marks the game Unavailable.
    /// </summary>
    void DownloadUpdate()
    {
        state = State.Downloading;
        var url = onlineData.URL;

        if (patchMode)
            url = onlineData.patches[patchId].URL;

        if (url == "cl.fr")
        {
            Application.OpenURL("http://" + (Localization.language == "fr" ? "www" : "en") + ".fansite.example/ifscl/download.cl");
            CancelDownload();
            return;
        }

        if (url.Trim() == "")
        {
            // Initialize sets Connecting, so Unavailable is assigned after it.
            Initialize();
            state = State.Unavailable;
            return;
        }

        // state is already Downloading at this point, so a repeated call only logs a warning and
        // leaves the running routine untouched.
        if (downloadingSetup) {

            Debug.LogWarning("Download called more than once");
            return;
        }
        
        downloadingSetup = true;
        // Captured in a local so the handlers unsubscribe from this same object even if onlineData
        // is later replaced.
        OnlineDataGame data = onlineData;
        
        // During a download, the version's own icon and logo replace the panel images, either
        // right away or when their onDataUpdate arrives.
        if (onlineData.versionIconSpr != null)
            iconImage.sprite = onlineData.versionIconSpr;
        else
        {
            UnityAction<string> updateVersionIcon = (type) => { };
            updateVersionIcon += (type) =>
            {
                if (type == "versionIcon")
                {
                    iconImage.sprite = data.versionIconSpr;
                    data.onDataUpdate -= updateVersionIcon;
                }
            };
            onlineData.onDataUpdate += updateVersionIcon;
        }
        
        
        if (onlineData.versionLogoSpr != null)
            titleImage.sprite = onlineData.versionLogoSpr;
        else
        {
            UnityAction<string> updateVersionLogo = (type) => { };
            updateVersionLogo += (type) =>
            {
                if (type == "versionLogo")
                {
                    titleImage.sprite = data.versionLogoSpr;
                    data.onDataUpdate -= updateVersionLogo;
                }
            };
            onlineData.onDataUpdate += updateVersionLogo;
        }
        
        Debug.Log("Starting download from: " + url + "\nto: " + zipPath);
        StartCoroutine(DownloadRoutine(url, zipPath));
    }

    /// <summary>
    /// Runs on the main thread. It first asks OnlineDataRetriever for the build size, which is
    /// cached per URL. A size of 0 ends in Error with an empty errorCode. While the size exceeds
    /// free space, a popup blocks the routine until the user chooses: retry or closing the popup
    /// checks the space again, and cancel ends in Error.
    /// </summary>
    public IEnumerator DownloadRoutine(string url, string path)
    {
        // first get initial size to calculate approximate time remaining
        yield return StartCoroutine(OnlineDataRetriever.GetBuildSize(url));
        
        long initialSize = OnlineDataRetriever.GetCachedSize(url); // get initial size
        if (initialSize == 0)
        {
            errorCode = "";
            state = State.Error;
            yield break;
        }
        Debug.Log("Download size = " + Round.RoundToDecimals(initialSize / 1024f / 1024f, 2) + "MB / free space = " + Round.RoundToDecimals(freeSpace / 1024f / 1024f, 2) + "MB");
        
        while (initialSize > freeSpace)
        {
            var returnFromPopup = 0;
            // The popup text has four lines: the needed size in MB, the free size in MB, the
            // missing size in MB and the volume label. For example, 1536 MB needed with 1024 MB
            // free gives 1536, 1024 and 512.
            PopupsManager.Dialog.Show(DialogPopup.Type.NoFreeSpaceDownload, Round.RoundToDecimals(initialSize / 1024f / 1024f, 2) + "\n" +
                                                                            Round.RoundToDecimals(freeSpace / 1024f / 1024f, 2) + "\n" +
                                                                            Round.RoundToDecimals((initialSize - freeSpace) / 1024f / 1024f, 2) + "\n" +
                                                                            gameDrive.VolumeLabel,
                                                                            () => { returnFromPopup = 1; },
                                                                            new OptionButton("tryAgain", DialogPopup.green, PopupsManager.Dialog.CreateButtonAction(() => { returnFromPopup = 1; })),
                                                                            new OptionButton("cancel", DialogPopup.red, PopupsManager.Dialog.CreateButtonAction(() => { returnFromPopup = -1; })));
            updateDownloadDataCallback.Invoke();
            yield return new WaitWhile(() => returnFromPopup == 0);
            if (returnFromPopup == -1)
            {
                Debug.LogError("Not enough space on the disk (required " + initialSize + ", available " + freeSpace + ")");
                errorCode = Localization.getPopup("notEnoughSpace");
                state = State.Error;
                yield break;
            }
        }
        
        // The response streams straight into the zip file through DownloadHandlerFile. The request
        // is kept in downloadUWR so Initialize and CancelDownload can abort it.
        UnityWebRequest uwr = new UnityWebRequest(url);
        downloadUWR = uwr;
        uwr.downloadHandler = new DownloadHandlerFile(path);
        downloadStart = DateTime.Now;
        
        uwr.SendWebRequest();
        while (!uwr.isDone)
        {
            downloadBytes      = (long) uwr.downloadedBytes;
            downloadPercentage =        uwr.downloadProgress * 100;

            // When no size is known, this takes it from the Content-Length header and stores it in
            // the retriever's cache.
            if (initialSize == 0)
            {
                long.TryParse(uwr.GetResponseHeader("Content-Length"), out long size);
                initialSize = size;
                OnlineDataRetriever.ManuallySetCachedSize(url, initialSize);
            }

            CalculateRemainingTime();
            
            yield return null;
        }
        
        yield return new WaitForSeconds(2); // Wait for internet connection status verification
        
        downloadBytes      = (long) downloadUWR.downloadedBytes;
        downloadPercentage =        downloadUWR.downloadProgress * 100;
        if (initialSize == 0)
        {
            long.TryParse(downloadUWR.GetResponseHeader("Content-Length"), out long size);
            initialSize = size;
            OnlineDataRetriever.ManuallySetCachedSize(url, initialSize);
        }
        Debug.Log("Download finished at: " + downloadPercentage + "% " + (downloadBytes / 1024 / 1024) + "MB (" + downloadBytes + " bytes) / " + (initialSize / 1024 / 1024) + "MB (" + initialSize + " bytes) after " + (DateTime.Now - downloadStart).ToHMSString());
        
        // A response code of 0 means no HTTP response arrived at all. It is reported as
        // NoConnexion rather than Error.
        if (downloadUWR.responseCode == 0L)
        {
            errorCode = "HTTP 0" + "/" + "Assumming disconnexion";
            Debug.LogError("Error on downloading setup (" + gameName + ") " + errorCode);
            state = State.NoConnexion;
            yield break;
        }
        if (downloadUWR.result == UnityWebRequest.Result.ProtocolError)
        {
            // The message is built from the code and its HttpStatusCode name. For example, 404
            // gives HTTP 404/NotFound.
            errorCode = "HTTP " + downloadUWR.responseCode + "/" + ((HttpStatusCode)downloadUWR.responseCode).ToString();
            Debug.LogError("Error on downloading data (" + gameName + ") " + errorCode);
            state = State.Error;
            yield break;
        }
        if (downloadUWR.result == UnityWebRequest.Result.ConnectionError)
        {
            errorCode = downloadUWR.error;
            Debug.LogError("Error on downloading data (" + gameName + ") " + errorCode);
            state = State.Error;
            yield break;
        }
        // The received byte count must equal the expected size. A shorter or longer file is
        // rejected with an info popup before any installation step runs.
        if (downloadBytes != initialSize && initialSize != 0)
        {
            PopupsManager.Dialog.Show(DialogPopup.Type.Info, "downloadIncomplete");
            errorCode = Localization.getUpdaterManager("dlErrIncomplete");
            Debug.LogError("Error on downloading data (" + gameName + ") " + Localization.getUpdaterManager("dlErrIncomplete", "en"));
            state = State.Error;
            yield break;
        }
        Debug.Log("Download completed");

        downloadPercentage = 100;
        installStart       = DateTime.Now;
        
        // Installation starts immediately. downloadingSetup stays true until after StateInstalling
        // has been called.
        StateInstalling();
        Debug.Log("Downloading finished: bytes written: " + (downloadBytes / 1024 / 1024) + "MB (" + downloadBytes + " bytes) / " + (initialSize / 1024 / 1024) + "MB (" + initialSize + " bytes)");

        downloadingSetup = false;
    }

    /// <summary>
    /// Extrapolates linearly from the elapsed time once at least 5% is done and the expected size
    /// is known. With 30 s elapsed and 100 MB of 400 MB received, the total is 30×400/100 = 120 s,
    /// so 90 s remain. Holding Ctrl+Shift logs the figures each frame.
    /// </summary>
    public void CalculateRemainingTime()
    {
        if (downloadPercentage >= 5 && ((patchMode && onlineData.patches[patchId].downloadSize != 0) || ((!patchMode && onlineData.downloadSize != 0))))
        {
            var dlElapsed   = (DateTime.Now - downloadStart).TotalSeconds;
            var dlTotalTime = dlElapsed * (patchMode ? onlineData.patches[patchId].downloadSize : onlineData.downloadSize) / downloadBytes;
            var remSecs     = dlTotalTime - dlElapsed;
            timeRemaining = TimeSpan.FromSeconds(remSecs);
            if (Keyboard.current.ctrlKey.isPressed && Keyboard.current.shiftKey.isPressed)
                Debug.Log("Remaining time: " + remSecs + " / Elapsed time: " + dlElapsed + " / Total download time: " + dlTotalTime + "\nDownload size:" + (patchMode ? onlineData.patches[patchId].downloadSize : onlineData.downloadSize) + " / Downloaded bytes: " + downloadBytes);
        }
        else
            timeRemaining = new TimeSpan();
    }
    
    /// <summary>
    /// The steps are: wait for the game to close, validate the zip, set the current folder aside as
    /// _old, ask for a password, check free space, extract, run chmod, delete listed files, remove
    /// _old and the zip, and finally reread the version and images. The background thread is used
    /// only for the password check and extraction, and everything touching Unity runs after
    /// JumpToUnity.
    /// </summary>
    IEnumerator Install()
    {
        // Started with StartCoroutineAsync, so it begins off the main thread. It jumps to the main
        // thread first, before touching any Unity object.
        yield return Ninja.JumpToUnity;
        
        Debug.Log("Installation coroutine started");
        downloadBytes      = 0L;
        timeRemaining      = new TimeSpan();
        downloadPercentage = 0;
        
        // Game running / closing warning, used to not delete/rename files which might be already in use
        if (isPlaying || (gameInstalled && !IsDirectoryAvailable(gamePath)))
        {
            // Each popup is shown again if it gets closed. The first waits until the game exits.
            // The second waits until every file under the folder can be opened for read and write.
            PopupsManager.Dialog.Show(DialogPopup.Type.InstallFinish, CancelDownload);
            yield return new WaitWhile(() =>
            {
                if (!PopupsManager.Dialog.isActive)
                    PopupsManager.Dialog.Show(DialogPopup.Type.InstallFinish, CancelDownload);
                return isPlaying;
            });
            PopupsManager.Dialog.Show(DialogPopup.Type.WaitCloseGame);
            yield return new WaitWhile(() =>
            { if (!PopupsManager.Dialog.isActive) PopupsManager.Dialog.Show(DialogPopup.Type.WaitCloseGame); return !IsDirectoryAvailable(gamePath); });
            PopupsManager.Dialog.Cancel();
        }
        
        string pathSave = gamePath;
        Debug.Log("Installation started\nZip path: " + zipPath + "\nGame path: " + pathSave);

        // CheckFile returns false when the zip is absent, and this ends the install as an error.
        // The pending key is cleared so the next Initialize does not offer to resume.
        if (!CheckFile(zipPath))
        {
            PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
            PlayerPrefs.Save();
            installationLaunched = false;
            errorCode = Localization.getUpdaterManager("instErrNoFile");
            Debug.LogError("Installation error: no zip file saved");
            state = State.Error;
            StartCoroutine(getVersion());
            StartCoroutine(updateIcon());
            yield break;
        }
        
        // CheckDir tests the parent of its argument, so this makes sure the app folder exists
        // before extraction.
        CheckDir(pathSave);
        
        bool zipValid = false;
        try
        {
            // Any exception thrown while checking the archive counts as an invalid zip.
            zipValid = ZipFile.CheckZip(zipPath);
        }
        catch { zipValid = false; }

        if (!zipValid)
        {
            PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
            PlayerPrefs.Save();
            installationLaunched = false;
            errorCode            = Localization.getUpdaterManager("instErrInvalidFile");
            Debug.LogError("Installation error: downloaded zip is invalid");
            state                = State.Error;
            StartCoroutine(getVersion());
            StartCoroutine(updateIcon());
            yield break;
        }

        // A _old folder left from an earlier run is removed first, so the backup below can create
        // it again.
        if (Directory.Exists(gamePath + "_old"))
        {
            try { Directory.Delete(gamePath + "_old", true); }
            catch (Exception e)
            {
                installationLaunched = false;
                errorCode            = Localization.getUpdaterManager("instErrCantDeleteOld");
                Debug.LogError(gamePath + "_old" + "\ndeletion error (installation startup):\n" + e.Message);
                state                = State.Error;
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
                yield break;
            }
        }

        if (Directory.Exists(gamePath))
        {
            try
            {
                // Patches extract over the existing files, so the folder stays and a copy is made
                // as the backup. Full installs move the folder aside, so extraction starts in an
                // empty folder.
                if (patchMode)
                    DirectoryCopy(gamePath, gamePath + "_old", true);
                else
                    Directory.Move(gamePath, gamePath + "_old");
            }
            catch (Exception e)
            {
                installationLaunched = false;
                errorCode            = Localization.getUpdaterManager("instErrCantRename");
                Debug.LogError(gamePath + "\nto\n" + gamePath + "_old" + " renaming error (installation startup):\n" + e.Message);
                state                = State.Error;
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
                yield break;
            }
        }
        
        yield return new WaitForEndOfFrame();

        var zipC = zipPath;
        yield return Ninja.JumpBack;
        
        // pass starts as null, which tests the archive with no password. If the check fails, the
        // popup is shown, with the wrong-password flag set on every prompt after the first. pass
        // is then set to empty, and the loop waits until PassCheck stores input. After a prompt
        // passOK is false, so the loop tests the typed password again.
        bool passOK = true;
        pass = null;

        do
        {
            if (!ZipUtil.CheckPass(zipC, pass))
            {
                yield return Ninja.JumpToUnity;
                
                PopupsManager.Password.Show(this, !passOK);
                pass   = "";
                passOK = false;
                
                yield return new WaitWhile(() => pass == "");
                yield return Ninja.JumpBack;
            }
            else passOK = true;
        }
        while (!passOK);
        
        yield return Ninja.JumpToUnity;
        
        // The size is the sum of the entries' uncompressed sizes. It goes through the same
        // retry-or-cancel popup loop as the download space check.
        using (ZipFile zipFile = ZipFile.Read(zipC))
        {
            long gameSize = 0;
            foreach (ZipEntry entry in zipFile)
                gameSize += entry.UncompressedSize;
            Debug.Log("Download size = " + Round.RoundToDecimals(gameSize / 1024f / 1024f, 2) + "MB / free space = " + Round.RoundToDecimals(freeSpace / 1024f / 1024f, 2) + "MB");
            
            while (gameSize > freeSpace)
            {
                var returnFromPopup = 0;
                PopupsManager.Dialog.Show(DialogPopup.Type.NoFreeSpaceInstall, Round.RoundToDecimals(gameSize / 1024f / 1024f, 2) + "\n" +
                                                                               Round.RoundToDecimals(freeSpace / 1024f / 1024f, 2) + "\n" +
                                                                               Round.RoundToDecimals((gameSize - freeSpace) / 1024f / 1024f, 2) + "\n" +
                                                                               gameDrive.VolumeLabel,
                                                                               () => { returnFromPopup = 1; },
                                                                               new OptionButton("tryAgain", DialogPopup.green, PopupsManager.Dialog.CreateButtonAction(() => { returnFromPopup = 1; })),
                                                                               new OptionButton("cancel", DialogPopup.red, PopupsManager.Dialog.CreateButtonAction(() => { returnFromPopup = -1; })));
                updateDownloadDataCallback.Invoke();
                yield return new WaitWhile(() => returnFromPopup == 0);
                if (returnFromPopup == -1)
                {
                    Debug.LogError("Not enough space on the disk (required " + gameSize + ", available " + freeSpace + ")");
                    // Only full installs moved the folder, so only they move _old back. In patch
                    // mode the original folder was never moved.
                    if (!patchMode && Directory.Exists(gamePath + "_old"))
                        Directory.Move(gamePath + "_old", gamePath);
                    PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
                    PlayerPrefs.Save();
                    errorCode = Localization.getPopup("notEnoughSpace");
                    state = State.Error;
                    yield break;
                }
            }
        }
        
        yield return new WaitForEndOfFrame();
        yield return Ninja.JumpBack;
        // Extraction runs on the background thread. UpdateInstallProgress reports progress through
        // the thread-safe field.
        ZipUtil.UnzipWithPass(zipC, pathSave, pass, UpdateInstallProgress);
        yield return Ninja.JumpToUnity;

        // Marks the executable runnable with mode 775, which gives the owner and group read, write
        // and execute and gives others read and execute. Quotes and backslashes in the path are
        // escaped for the argument string. The process is not awaited, and its output reaches the
        // log asynchronously.
        var info = new ProcessStartInfo
        {
            FileName               = "/bin/chmod",
            Arguments              = "775 \"" + exePath.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"",
            RedirectStandardOutput = true,
            RedirectStandardError  = true,
            UseShellExecute        = false,
            CreateNoWindow         = true
        };
        Process chmod = new Process();
        chmod.StartInfo = info;
        chmod.ErrorDataReceived += new DataReceivedEventHandler((sender, e) => { if (e.Data != null) Debug.LogError(e.Data); });
        chmod.OutputDataReceived += new DataReceivedEventHandler((sender, e) => { if (e.Data != null) Debug.Log(e.Data); });
        chmod.Exited += new EventHandler((sender, e) => { Debug.Log("Exit process: " + e); });
        chmod.EnableRaisingEvents = true;
        chmod.Start();
        chmod.BeginOutputReadLine();
        chmod.BeginErrorReadLine();
        Debug.Log("Running chmod 775 \"" + exePath + "\"");
        
        // A patch can ship FilesToRemoveOnPatch.txt listing relative paths under the game folder.
        // Index -1 stands for the list file itself, so it is deleted as well. Empty and rooted
        // lines are skipped. After each deletion, parent folders left empty are removed walking
        // upward, and the walk stops at the first failure.
        string removeFile = Path.Combine(gamePath, "FilesToRemoveOnPatch.txt");
        if (File.Exists(removeFile))
        {
            string[] filePathes = File.ReadAllLines(removeFile);

            for (int i = -1; i < filePathes.Length; i++) {
                if (i == -1 || (!String.IsNullOrEmpty(filePathes[i]) && !Path.IsPathRooted(filePathes[i]))) {
                    string fullPath = i == -1 ? removeFile : Path.Combine(gamePath, filePathes[i]);
                    DirectoryInfo parentDir = Directory.GetParent(fullPath);

                    try { File.Delete(fullPath); }
                    catch (Exception e) { Debug.LogError(fullPath + " deletion error (patch removal request):\n" + e.Message); }

                    while (parentDir.GetFiles().Length == 0 && parentDir.GetDirectories().Length == 0) {
                        var tempParent = parentDir;
                        parentDir = tempParent.Parent;

                        try { tempParent.Delete(false); }
                        catch (Exception e) { Debug.LogError(tempParent.FullName + " deletion error (patch removal request):\n" + e.Message); break; }
                    }
                }
            }
        }
        
        // From here on, cleanup failures are only logged, because the new files are already in
        // place.
        if (Directory.Exists(gamePath + "_old"))
            try { Directory.Delete(gamePath + "_old", true); } catch (Exception e) { Debug.LogError(gamePath + "_old deletion error (installation finished):\n" + e.Message); }

        try { File.Delete(zipPath); } catch (Exception e) { Debug.LogError(zipPath + " deletion error (installation finished):\n" + e.Message); }

        // The pending key is cleared only after success. If the launcher stops earlier, the key
        // stays, and the next Initialize offers to resume or discard.
        PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
        PlayerPrefs.Save();
        // The state is set to Downloaded first. Then getVersion rereads the installed version and
        // recomputes the state.
        StateDownloaded();
        installationLaunched = false;
        
        StartCoroutine(getVersion());
        StartCoroutine(updateIcon());
        Debug.Log("Installation finished after " + (DateTime.Now - installStart).ToHMSString());
    }

    /// <summary>
    /// Called on the extraction thread, so it writes only the float field. After each entry, for
    /// example 30 of 120 entries extracted, the value is 25. Update copies values above 0 into the
    /// bar and resets the field to 0.
    /// </summary>
    public void UpdateInstallProgress(object sender, ExtractProgressEventArgs e)
    {
        if (e.EventType == ZipProgressEventType.Extracting_AfterExtractEntry) {
            downloadPercentage_threadSafe = (int)(((float)e.EntriesExtracted / (float)e.EntriesTotal) * 100);
        }
    }

    /// <summary>
    /// Recursively tries to open every file for read and write, and any IOException means the file
    /// is in use. Folders recurse into their subfolders and files. A missing path, for which
    /// GetAttributes throws, and any other exception count as available.
    /// </summary>
    public static bool IsDirectoryAvailable(string path)
    {
        try
        {
            if (File.GetAttributes(path).HasFlag(FileAttributes.Directory))
            {
                if (!Directory.Exists(path))
                    return true;
                
                var available = true;
                foreach (var dir in Directory.GetDirectories(path))
                    available = available && IsDirectoryAvailable(dir);
                foreach (var file in Directory.GetFiles(path))
                    available = available && IsDirectoryAvailable(file);
                return available;
            }

            if (!File.Exists(path))
                return true;
            
            // Opening with ReadWrite and closing right away is the probe for whether another
            // process still holds the file.
            try { using (var stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite)) stream.Close(); }
            catch (IOException) { return false; }
            return true;
            
        }
        catch { return true; }
    }

    /// <summary>
    /// The first Game name is dropped from the tab list. F3 cycling also skips id 0, since valid
    /// ids start at 1. With at least one game left, IFSCL is selected, and the game setter runs
    /// Initialize. Otherwise the component destroys itself.
    /// </summary>
    void Awake()
    {
        List<string> games = new List<string>(Enum.GetNames(typeof(Game)));
        games.RemoveAt(0);
        if      (games.Count >= 1)  game = Game.IFSCL;
        else { Debug.LogError("No game is available"); DestroyImmediate(this); return; }
        
        gameSwitchTabs.Setup(games, s =>
        {
            // The tab callback checks this != null because Unity reports a destroyed component as
            // equal to null.
            if (this != null)
                SwitchTo(s);
        });

        ReloadDefaultIcons();
    }

    /// <summary>
    /// 0 reloads both sprites, 1 reloads only the icon and 2 reloads only the title. Sprites are
    /// loaded from Resources by the prefix title or icon plus the game name, for example
    /// titleIFSCL.
    /// </summary>
    void ReloadDefaultIcons(int notEverything = 0)
    {
        if (notEverything != 1)
            titleImage.sprite = Resources.Load("title" + game.ToString(), typeof(Sprite)) as Sprite;
        if (notEverything != 2)
            iconImage.sprite  = Resources.Load("icon" + game.ToString(), typeof(Sprite))  as Sprite;
    }
    
    /// <summary>
    /// Hides this panel's UI elements and empties the progress bar when the component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        titleImage.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        optionsCarrousel.gameObject.SetActive(false);
        refreshButton.gameObject.SetActive(false);
        loadIcon.gameObject.SetActive(false);
        gameDescription.gameObject.SetActive(false);
        downloadPercentage = 0;
    }

    void Start()
    {
        // The label lookups run before UpdateTranslations, which writes to both labels.
        refreshText = refreshButton.GetComponentInChildren<TMP_Text>();
        playText    = playButton.GetComponentInChildren<TMP_Text>();
        UpdateTranslations();
        
        refreshButton.gameObject.SetActive(false);
        
        // From this point on, every state assignment rebuilds the option buttons.
        updateStateCallback.AddListener(s => { RefreshButtons(); });
        
        WindowManager.RegisterManager(this);
        if (DiscordRichPresence.instance != null)
            DiscordRichPresence.instance.RegisterManager(this);
    }

    /// <summary>
    /// Resets everything for the current game. It stops coroutines, aborts any running request and
    /// clears the per-game fields. It then either reports KLUnsupported or starts the online fetch,
    /// plus the local version and image reads when the game is installed. Last, it checks the
    /// PendingInstallation key: if a key exists and the zip is still present, it offers to resume;
    /// otherwise it deletes any leftover zip and _old folder.
    /// </summary>
    public void Initialize()
    {
        StopAllCoroutines();

        // Initialize state
        state           = State.Connecting;
        onlineData      = null;
        currentVersion  = Version.Unavailable;
        // With onlineData just cleared, this hides the known-issues button.
        CheckKnownIssues();
        if (downloadUWR != null) downloadUWR.Abort();
        checkDone            = false;
        downloadingSetup     = false;
        installationLaunched = false;
        downloadPercentage   = 0f;
        trailerButton.Reload();
        pass            = "";
        SavedDataPath   = "";
        refreshCountdown = 5f;
        
        refreshButton.gameObject.SetActive(false);
        loadIcon.gameObject.SetActive(false);
        patchMode = false;
        patchId   = -1;

        if (RentavexVersionManager.instance.state == RentavexVersionManager.State.Unsupported)
            state = State.KLUnsupported;
        else
        {
            StartCoroutine(getOnlineVersionData());
            if (gameInstalled)
            {
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
            }
            else ReloadDefaultIcons();
        }

        // The null default means an absent key returns null, so only a saved value together with
        // an existing zip leads to the resume popup.
        var savedResume = PlayerPrefs.GetString("PendingInstallation_" + gameName, null);
        if (savedResume != null && File.Exists(zipPath))
        {
            PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
            PlayerPrefs.Save();
            
            // The popup has three outcomes. Closing it or choosing cancel deletes the leftover zip
            // and _old folder. Resume parses the saved value and restarts installation from the
            // existing zip.
            PopupsManager.Dialog.Show(DialogPopup.Type.CrashedInstall,
                                                  gameName,
                                                  () =>
                {
                    if (File.Exists(zipPath))
                    {
                        try{File.Delete(zipPath);}
                        catch (IOException e){Debug.LogError(e.Message);}
                    }
                    if (Directory.Exists(gamePath+"_old"))
                    {
                        try{Directory.Delete(gamePath+"_old", true);}
                        catch (IOException e){Debug.LogError(e.Message);}
                    }
                },
                                                  new OptionButton("crashedInstallResume", DialogPopup.green, PopupsManager.Dialog.CreateButtonAction(() =>
                                                                                                                                                      {
                                                                                                                                                          var resumedVersion = savedResume;
                                                                                                                                                          // The saved value is the version's full number,
                                                                                                                                                          // optionally prefixed with p; for a patch. The patch
                                                                                                                                                          // index is not stored, so a resumed patch uses
                                                                                                                                                          // patchId -2.
                                                                                                                                                          if (savedResume.StartsWith("p;"))
                                                                                                                                                          {
                                                                                                                                                              patchMode      = true;
                                                                                                                                                              patchId        = -2;
                                                                                                                                                              resumedVersion = savedResume.Substring("p;".Length);
                                                                                                                                                          }
                                                                                                                                                          else
                                                                                                                                                          {
                                                                                                                                                              patchMode = false;
                                                                                                                                                              patchId   = -1;
                                                                                                                                                          }
                                                                                                                                                          // Online data may not have arrived yet. An empty
                                                                                                                                                          // object holds the version that StateInstalling
                                                                                                                                                          // writes back into PlayerPrefs.
                                                                                                                                                          if (onlineData == null)
                                                                                                                                                              onlineData = new OnlineDataGame();
                                                                                                                                                          onlineData.curVerNum = Version.CreateFromFullNumber(resumedVersion);
                                                                                                                                                          StateInstalling();
                                                                                                                                                      }), OptionButton.TextMode.DoNotModify),
                                                  new OptionButton("cancel", DialogPopup.red, PopupsManager.Dialog.CreateButtonAction(() =>
                                                                                                                                          {
                                                                                                                                              if (File.Exists(zipPath))
                                                                                                                                              {
                                                                                                                                                  try{File.Delete(zipPath);}
                                                                                                                                                  catch (IOException e){Debug.LogError(e.Message);}
                                                                                                                                              }
                                                                                                                                              if (Directory.Exists(gamePath+"_old"))
                                                                                                                                              {
                                                                                                                                                  try{Directory.Delete(gamePath+"_old", true);}
                                                                                                                                                  catch (IOException e){Debug.LogError(e.Message);}
                                                                                                                                              }
                                                                                                                                          })));
        }
        else DeleteInstallationLeftovers();
    }

    /// <summary>
    /// Deletes any leftover zip and _old folder. IOExceptions are logged and do not stop the rest.
    /// </summary>
    void DeleteInstallationLeftovers()
    {
        if (File.Exists(zipPath))
        {
            try{File.Delete(zipPath);}
            catch (IOException e){Debug.LogError(e.Message);}
        }
        if (Directory.Exists(gamePath+"_old"))
        {
            try{Directory.Delete(gamePath+"_old", true);}
            catch (IOException e){Debug.LogError(e.Message);}
        }
    }

    /// <summary>
    /// The word Changelog in the description becomes an underlined TMP link whose id is changelog_
    /// plus the game, for example changelog_IFSCL.
    /// </summary>
    public void UpdateTranslations()
    {
        refreshText.text = Localization.getUpdaterManager("refresh");
        playText.text    = Localization.getUpdaterManager("play");
        gameDescription.text = Regex.Replace( Localization.getGeneric(game + "_uninst_descr"), "Changelog", "<u><link=\"changelog_" + game +"\">Changelog</link></u>");
        optionsCarrousel.UpdateTranslations();
        if (knownIssuesButton != null && !knownIssuesButton.gameObject.activeSelf)
            knownIssuesButton.UpdateTranslations();
    }

    /// <summary>
    /// Works only when idle. Resetting the retriever forces a fresh shared fetch instead of reusing
    /// the cached result.
    /// </summary>
    public void Refresh()
    {
        if (canClose == YesNo.No)
        {
            OnlineDataRetriever.Reset();
            Initialize();
        }
    }
    
    public void UpdateInternet()
    {
        // Delegates to WindowManager, which the managers register with in Start.
        WindowManager.CallRefresh();
    }

    void Update()
    {
        // Use F3 to switch game, use shift + F3 to switch back
        if (Keyboard.current.f3Key.wasPressedThisFrame && !PopupsManager.AnyPopupOpen() && canClose == YesNo.No)
        {
            // Ids 1 to count-1 cycle with wrap-around. From 1, Shift+F3 goes to the last id, and
            // from the last id, F3 goes to 1. Id 0 is never selected.
            var id = (int) game;
            
            if (Keyboard.current.leftShiftKey.isPressed || Keyboard.current.rightShiftKey.isPressed) // Left shift, right shift
            {
                id--;
                if (id <= 0) id = Enum.GetNames(typeof(Game)).Length - 1;
            }
            else
            {
                id++;
                if (id >= Enum.GetNames(typeof(Game)).Length) id = 1;
            }
            
            SwitchTo(((Game) id).ToString());
            gameSwitchTabs.RefreshButtonsAppearence(((Game)id).ToString());
        }

        // The process list is polled only while the game is believed to be running, and at most
        // every 5 seconds.
        if (wasPlaying)
        {
            if ((DateTime.Now.Subtract(lastPlayingCheck)).TotalSeconds > 5)
            {
                lastPlayingCheck = DateTime.Now;
                // The property is read only for its side effect of firing
                // playStateChangedCallback.
                _ = isPlaying; // update
            }
        }
        
        // Applies KLUnsupported once. If the online check had already finished, Initialize runs
        // again and reaches the same state from its own check.
        if (state != State.KLUnsupported && RentavexVersionManager.instance.state == RentavexVersionManager.State.Unsupported)
        {
            state = State.KLUnsupported;
            if (checkDone)
                Initialize();
            return;
        }

        // Hands extraction progress from the background thread to the bar on the main thread.
        if (downloadPercentage_threadSafe > 0)
        {
            downloadPercentage = downloadPercentage_threadSafe;
            downloadPercentage_threadSafe = 0;
        }
        
        // reset progress according to the current state
        if (downloadPercentage != 0 && (state == State.NoConnexion || state == State.Uninstalled || state == State.Unavailable || state == State.Obsolete || state == State.Error || state == State.KLUnsupported))
            downloadPercentage = 0;
        if (downloadPercentage != 100 && (state == State.Updated || state == State.Downloaded || state == State.Newer))
            downloadPercentage = 100;

        // In maintenance mode, the bar shows full for an installed game and empty otherwise.
        if (state == State.MaintenanceMode)
        {
            if (gameInstalled && downloadPercentage != 100)
                downloadPercentage = 100;
            else if (!gameInstalled && downloadPercentage != 0)
                downloadPercentage = 0;
        }
        
        // An installed game shown as Unavailable is re-evaluated each frame so it moves to its
        // installed state.
        if (state == State.Unavailable && gameInstalled) SetStateWithOnlineData();
        
        // refresh button
        if (state == State.NoConnexion || state == State.MaintenanceMode)
        {
            // For NoConnexion and maintenance, the refresh button appears only after 5 seconds
            // counted down in frame time, and once shown it stays. Error shows it immediately, and
            // any other state hides it and resets the countdown.
            if (!refreshButton.gameObject.activeSelf)
            {
                if (refreshCountdown < 0f)
                {
                    refreshButton.gameObject.SetActive(true);
                    refreshCountdown = 5f;
                }
                else
                {
                    refreshButton.gameObject.SetActive(false);
                    refreshCountdown -= Time.deltaTime;
                }
            }
        }
        else if (state == State.Error)
            refreshButton.gameObject.SetActive(true);
        else if (refreshButton.gameObject.activeSelf)
        {
            refreshButton.gameObject.SetActive(false);
            refreshCountdown = 5f;
        }

        // The spinner shows only while connecting, downloading or installing.
        loadIcon.gameObject.SetActive(state == State.Connecting || state == State.Downloading || state == State.Installing);
    }

    // Setting state according to game installation, online version data and processed data
    public void SetStateWithOnlineData()
    {
        // The checks run in order. Not installed gives Unavailable when nothing can be downloaded,
        // otherwise Uninstalled. Installed with an unknown local version or no online data gives
        // Connecting. After that, the local and online versions are compared: a higher local
        // version gives Newer, equal gives Updated, and a higher online version gives Obsolete.
        // For example, local 1.2 against online 1.3 gives Obsolete.
        if ((onlineData == null || Version.IsUnavailable(onlineData.curVerNum) || onlineData.URL == "") && !gameInstalled)
            state = State.Unavailable;
        else if (!gameInstalled)
            state = State.Uninstalled;
        else if (onlineData == null || currentVersion == Version.CreateFromNumbers(0, 0, 0, 0) || currentVersion == Version.Unavailable)
            state = State.Connecting;
        else if (onlineData.curVerNum < currentVersion)
            state = State.Newer;
        else if (onlineData.curVerNum == currentVersion)
            state = State.Updated;
        else if (onlineData.curVerNum > currentVersion)
        {
            // The patch is chosen before the state is set. The state's listeners call
            // RefreshButtons, which depends on patchMode and patchId.
            CheckPatchAvailability();
            state = State.Obsolete;
        }

        SetDefaultButton();
        CheckKnownIssues();
    }

    // Shows the known issues of the installed version, or hides them
    void CheckKnownIssues()
    {
        // Shown only when the play button is visible and clickable and the installed version has
        // issues listed. The flag passed to Setup is set for Obsolete and Newer versions. Every
        // other case hides the button.
        if (playButton.gameObject.activeSelf && playButton.interactable == true)
            if (onlineData != null && onlineData.knownIssues != null && currentVersion != Version.Unavailable)
            {
                var curKnownIssues = onlineData.knownIssues.Get(currentVersion);
                if (curKnownIssues != null && curKnownIssues.Count > 0)
                {
                    if (state == State.Unavailable || state == State.Newer || state == State.Updated || state == State.Obsolete)
                        knownIssuesButton.Setup(game, state == State.Obsolete || state == State.Newer, onlineData.knownIssues.Get(currentVersion));
                    else knownIssuesButton.Hide();
                }
                else knownIssuesButton.Hide();
            }
            else knownIssuesButton.Hide();
        else knownIssuesButton.Hide();
    }

    /// <summary>
    /// Considers patches that have a URL and apply to the installed version, either by exact match
    /// or by being marked versionPlus with a lower version. The highest version wins, and ties go
    /// to the later index. For example, installed 1.5 with patches 1.4+ (at index 0) and 1.5 (at
    /// index 1) picks index 1. With no applicable patch, patchMode is turned off and patchId
    /// becomes -1. With an empty or null list, both fields are left unchanged.
    /// </summary>
    public void CheckPatchAvailability()
    {
        if (onlineData.patches != null && onlineData.patches.Length != 0)
        {
            int latestPatchId = -1;
            for (int i = 0; i < onlineData.patches.Length; i++) {
                if (!String.IsNullOrEmpty(onlineData.patches[i].URL)) {
                    if (onlineData.patches[i].version == currentVersion || (onlineData.patches[i].versionPlus && onlineData.patches[i].version < currentVersion)) {
                        if (latestPatchId == -1 || onlineData.patches[i].version >= onlineData.patches[latestPatchId].version) {
                            latestPatchId = i;
                        }
                    }
                }
            }

            patchMode = latestPatchId != -1;
            patchId   = latestPatchId;

            if (patchMode)
            Debug.Log("Patch mode enabled. Patch from version " + onlineData.patches[latestPatchId].version.Number + (onlineData.patches[latestPatchId].versionPlus ? " or higher" : "") + " from URL " + onlineData.patches[latestPatchId].URL + " instead of regular download.");
        }
    }
    
    /// <summary>
    /// Selects the carrousel's default option for the state. States not listed leave the selection
    /// unchanged.
    /// </summary>
    public void SetDefaultButton()
    {
        RefreshButtons();
        switch (state)
        {
            case State.Uninstalled:
                optionsCarrousel.Set(OptionsCarrousel.INSTALL);
                break;
            case State.Updated:
            case State.Downloaded:
            case State.Newer:
                optionsCarrousel.Set(OptionsCarrousel.UNINSTALL);
                break;
            case State.Obsolete:
                optionsCarrousel.Set(OptionsCarrousel.UPDATE);
                break;
            case State.Downloading:
            case State.Installing:
                optionsCarrousel.Set(OptionsCarrousel.CANCEL);
                break;
        }
    }

    public void RefreshButtons()
    {
        // Downloadable means there is online data with an available version and a URL for the
        // current mode: the build URL for a full install, or, in patch mode, a real patch index
        // (not -2) with a URL.
        var downloadable = onlineData != null && !Version.IsUnavailable(onlineData.curVerNum) && (patchMode || !String.IsNullOrEmpty(onlineData.URL)) && (!patchMode || (patchId != -2 && !String.IsNullOrEmpty(onlineData.patches[patchId].URL)));
        var installed    = gameInstalled;
        
        optionsCarrousel.SwitchInstall(state == State.Uninstalled && !installed && downloadable);
        optionsCarrousel.SwitchUpdate(state == State.Obsolete && downloadable);
        optionsCarrousel.SwitchRepair((state == State.Updated || state == State.Downloaded || state == State.Newer) && installed && downloadable);
        optionsCarrousel.SwitchUninstall(state != State.Uninstalled && state != State.Downloading && state != State.Installing && installed);
        optionsCarrousel.SwitchCancel(state == State.Downloading || state == State.Installing);
        
        // Play stays visible during installation but cannot be clicked.
        playButton.interactable = state != State.Installing && installed;
        playButton.gameObject.SetActive(installed);
        gameDescription.gameObject.SetActive(!installed);
        
        // Game tabs are enabled only while nothing is downloading or installing.
        gameSwitchTabs.RefreshAvailability(canClose == YesNo.No);
        
        if (!playButton.interactable || !playButton.gameObject.activeSelf)
            CheckKnownIssues();
    }

    /// <summary>
    /// These three getters return empty strings while the game is not installed.
    /// </summary>
    public string GetGamePath()     { return gameInstalled ? gamePath : ""; }
    public string GetSavedDataPath() { return gameInstalled ? SavedDataPath : ""; }
    public string GetPluginsPath() { return gameInstalled ? LAPIPath : ""; }

    /// <summary>
    /// Launches the executable directly. If the launcher is set to close after play and is allowed
    /// to close, it closes. Otherwise it signals that playing has started.
    /// </summary>
    public void Play()
    {
        if (!gameInstalled) RefreshButtons(); else {

        Process.Start(exePath);

        if (WindowManager.closeAfterPlay && WindowManager.CheckCanClose()) WindowManager.Close(); else {
        
        playStateChangedCallback.Invoke(true);
    }}}

    public void Uninstall()
    {
        // The uninstall only proceeds through UninstallChecked once the dialog is confirmed.
        PopupsManager.Dialog.Show(DialogPopup.Type.Uninstall,  UninstallChecked);
    }

    public void UninstallChecked()
    {
        StartCoroutine(UninstallCoroutine());
    }

    /// <summary>
    /// Waits for the game to exit and its files to be released. It then retries the recursive
    /// delete every frame for as long as it throws IOException. Initialize rebuilds the state
    /// afterwards.
    /// </summary>
    public IEnumerator UninstallCoroutine()
    {
        // Game running / closing warning, used to not delete files which might be already in use
        if (isPlaying || !IsDirectoryAvailable(gamePath))
        {
            PopupsManager.Dialog.Show(DialogPopup.Type.UninstallFinish, CancelDownload);
            yield return new WaitWhile(() => isPlaying);
            PopupsManager.Dialog.Show(DialogPopup.Type.WaitCloseGame);
            yield return new WaitWhile(() => { return !IsDirectoryAvailable(gamePath); });
            PopupsManager.Dialog.Cancel();
        }
        
        bool deleted = false;
        while (!deleted)
        {
            try
            {
                deleted = true;
                Directory.Delete(gamePath, true);
                state   = State.Uninstalled;
            }
            catch (IOException e)
            {
                deleted = false;
                Debug.Log("Exception when deleting game files: assuming game in use: " + e.Message);
            }

            if (!deleted)
                yield return new WaitForEndOfFrame();
        }
        Initialize();
    }

    /// <summary>
    /// Tests the parent of path, not path itself. For example, CheckDir on /a/app/IFSCL creates
    /// /a/app if missing and returns false.
    /// </summary>
    public static bool CheckDir(string path)
    {
        if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return false;
            }
        return true;
    }
    
    /// <summary>
    /// Creates the parent folder if needed. When the file is absent, it creates an empty one and
    /// returns false, so the caller can tell that no file existed.
    /// </summary>
    public static bool CheckFile(string path)
    {
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }
        
        if (!File.Exists(path))
        {
            File.CreateText(path).Close();
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Copies files without overwriting, so an existing file at the destination throws. Install
    /// removes any old _old folder before calling this.
    /// </summary>
    private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
    {
        // Get the subdirectories for the specified directory.
        DirectoryInfo dir       = new DirectoryInfo(sourceDirName);
        if (!dir.Exists) throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
        DirectoryInfo[] dirs = dir.GetDirectories();

        Directory.CreateDirectory(destDirName);

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
            file.CopyTo(Path.Combine(destDirName, file.Name), false);

        // If copying subdirectories, copy them and their contents to new location.
        if (copySubDirs)
            foreach (DirectoryInfo subdir in dirs)
                DirectoryCopy(subdir.FullName, Path.Combine(destDirName, subdir.Name), copySubDirs);
    }

    /// <summary>
    /// Non-empty input releases the wait in Install. Empty input keeps it waiting.
    /// </summary>
    public void PassCheck(string input)
    {
        pass = input;
    }

    /// <summary>
    /// Rolls the installation back. It deletes the zip and the partly extracted folder, restores
    /// _old as the game folder, clears the pending key and reinitializes.
    /// </summary>
    public void CancelPassword()
    {
        if (File.Exists(zipPath))
        {
            try{File.Delete(zipPath);} catch (Exception e) { Debug.LogError(e.Message); }
        }
        
        if (Directory.Exists(gamePath))
        {
            try{Directory.Delete(gamePath, true);} catch (Exception e) { Debug.LogError(e.Message); }
        }

        if (Directory.Exists(gamePath + "_old"))
        {
            try{Directory.Move(gamePath+"_old", gamePath);} catch (Exception e) { Debug.LogError(e.Message); }
        }
        
        PlayerPrefs.DeleteKey("PendingInstallation_" + gameName);
        PlayerPrefs.Save();
        installationLaunched = false;
        
        Initialize();
    }

    /// <summary>
    /// Downloading gives the cancel-download dialog and installing gives the cancel-install dialog.
    /// Any other state shows the Nothing dialog type with no action.
    /// </summary>
    public void Cancel()
    {
        DialogPopup.Type action = DialogPopup.Type.Nothing;
        UnityAction yes = null;
        
        if (canClose == YesNo.Yes)
        {
            action = DialogPopup.Type.CancelDownload;
            yes    = CancelDownload;
        }
        else if (canClose == YesNo.ReadyForInstall)
        {
            action = DialogPopup.Type.CancelInstall;
            yes    = CancelInstallation;
        }
        PopupsManager.Dialog.Show(action, yes);
    }

    /// <summary>
    /// Coroutines are stopped before the abort, so DownloadRoutine cannot react to the aborted
    /// request. Initialize then resets the panel.
    /// </summary>
    public void CancelDownload()
    {
        StopAllCoroutines();
        if (downloadUWR != null) downloadUWR.Abort();
        Initialize();
    }

    /// <summary>
    /// Running routines are stopped before the rollback, which then deletes and restores the files.
    /// </summary>
    public void CancelInstallation()
    {
        StopAllCoroutines();
        CancelPassword();
    }

    public void StateDownloading()
    {
        DownloadUpdate();
    }

    /// <summary>
    /// Sets the state on every call but starts Install only once. The pending key, with a p; prefix
    /// in patch mode followed by the online full version number, is saved before the work begins,
    /// so an interrupted install is detected by the next Initialize. The async task handle is kept
    /// in task.
    /// </summary>
    public void StateInstalling()
    {
        state = State.Installing;
        if (!installationLaunched)
        {
            Debug.Log("Requesting installation startup");
            downloadPercentage = 0;
            installationLaunched = true;
            PlayerPrefs.SetString("PendingInstallation_" + gameName, (patchMode ? "p;" : "") + onlineData.curVerNum.fullNumber);
            PlayerPrefs.Save();
            ThreadNinjaMonoBehaviourExtensions.StartCoroutineAsync(this, Install(), out task);
        }
    }

    /// <summary>
    /// Called when Install completes. The default option is set right away, before getVersion
    /// recomputes the state.
    /// </summary>
    public void StateDownloaded()
    {
        state = State.Downloaded;
        SetDefaultButton();
    }
}
