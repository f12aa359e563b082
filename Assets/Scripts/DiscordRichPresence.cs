/*
 * Keeps the Discord activity in step with the launcher. A singleton holds seven display
 * preferences stored in PlayerPrefs and a list of registered UpdaterManager objects. Their
 * callbacks, and any preference change, run RefreshValues, which recomputes type, version,
 * description, progress text and timestamps, then hands them to SetValues for
 * DiscordController.UpdatePresence, or clears the activity when the presence is hidden.
 * CheckPrefsLogic keeps the preferences consistent as a parent-child hierarchy. KnownIssue holds
 * an issue's text per language with a fallback, and DiscordTime builds Unix-second timestamps.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Discord;

//This script handles how the Rich Presence states depending on game actions
// (e.g. downloading, installing, playing...)
[AddComponentMenu("Discord GameSDK/Discord Rich Presence")]
public class DiscordRichPresence : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, or by DiscordController when Discord is absent; a second copy destroys its own
    /// GameObject.
    /// </summary>
    public static DiscordRichPresence instance;

    //Easy access to RentavexVersionManager
    public RentavexVersionManager rentavexManager { get { return RentavexVersionManager.instance; } }

    /// <summary>
    /// type, version and the flags below hold what RefreshValues last found, and are what SetValues
    /// sends.
    /// </summary>
    public Type type = Type.Rentavex;
    public bool downloading = false;
    public bool installing = false;
    public bool playing = false;
    public Version version; 
    public string description;
    /// <summary>
    /// Launcher name and version built in OnStartup; RefreshValues falls back to it when no game is
    /// playing or downloading.
    /// </summary>
    public string defDescription;
    /// <summary>
    /// Progress text shown as the small image tooltip and inside the state line.
    /// </summary>
    public string smallPicInfo;

    //Preferences
    private bool _showRichPresence = true;
    /// <summary>
    /// Every preference setter works this way: only a real change refreshes the presence and saves
    /// all preferences. CheckPrefsLogic corrects values through these setters, so a correction
    /// causes a nested refresh and save. The nesting ends because corrections only ever switch
    /// flags off.
    /// </summary>
    public bool showRichPresence
    {
        get { return _showRichPresence; }
        set
        {
            bool changed = (value != _showRichPresence);
            _showRichPresence = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    /// <summary>
    /// Child of showRichPresence and parent of displayDownloadInfo.
    /// </summary>
    private bool _displayDownloads = true;
    public bool displayDownloads
    {
        get { return _displayDownloads; }
        set
        {
            bool changed = (value != _displayDownloads);
            _displayDownloads = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    private bool _displayDownloadInfo = true;
    public bool displayDownloadInfo
    {
        get { return _displayDownloadInfo; }
        set
        {
            bool changed = (value != _displayDownloadInfo);
            _displayDownloadInfo = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    /// <summary>
    /// Child of showRichPresence and parent of displayPlayingInfo; forced off while
    /// WindowManager.closeAfterPlay is set.
    /// </summary>
    private bool _displayPlaying = true;
    public bool displayPlaying
    {
        get { return _displayPlaying; }
        set
        {
            bool changed = (value != _displayPlaying);
            _displayPlaying = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    private bool _displayPlayingInfo = true;
    public bool displayPlayingInfo
    {
        get { return _displayPlayingInfo; }
        set
        {
            bool changed = (value != _displayPlayingInfo);
            _displayPlayingInfo = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    /// <summary>
    /// Child of showRichPresence and parent of displayRentavexUpdatesInfo.
    /// </summary>
    private bool _displayRentavexUpdates = true;
    public bool displayRentavexUpdates
    {
        get { return _displayRentavexUpdates; }
        set
        {
            bool changed = (value != _displayRentavexUpdates);
            _displayRentavexUpdates = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    private bool _displayRentavexUpdatesInfo = true;
    public bool displayRentavexUpdatesInfo
    {
        get { return _displayRentavexUpdatesInfo; }
        set
        {
            bool changed = (value != _displayRentavexUpdatesInfo);
            _displayRentavexUpdatesInfo = value;
            if (changed)
            {
                RefreshValues();
                SavePreferences();
            }
        }
    }
    private string _DiscordClientLang;
    /// <summary>
    /// Returns the Discord client's language code, the part of its locale before the first '-'
    /// (en-US gives en), cached on first read and reused afterwards. While no application manager
    /// or locale is available it returns Localization.language without caching it.
    /// </summary>
    public string DiscordClientLang
    {
        get
        {
            //If the discordController is active (i.e. the Discord prefab isn't inactive), then get it's locale, take the part before the '-' and return it
            if (DiscordController.applicationManager != null && !String.IsNullOrEmpty(DiscordController.applicationManager.GetCurrentLocale()))
            {
                if (_DiscordClientLang == null)
                {
                    _DiscordClientLang = DiscordController.applicationManager.GetCurrentLocale().Split(new char[] { '-' })[0];
                }
                return _DiscordClientLang;
            }
            //Discord isn't available... Simply return the launcher's current localisation
            return Localization.language;
        }
    }

    //Activity parameters
    public long timeStart = -1;
    /// <summary>
    /// Both are Unix seconds; -1 is the start-up value and 0 means none. RefreshValues resets
    /// timeEnd to 0 and sets it again only for a running download with a known remaining time.
    /// </summary>
    public long timeEnd = -1;
    //List to register UM's
    public List<UpdaterManager> updaterManagers = new List<UpdaterManager>();
    /// <summary>
    /// DestroyImmediate with an early return keeps a duplicate from loading preferences or
    /// surviving scene loads.
    /// </summary>
    private void Awake()
    {
        //Set up singleton
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        //Load preferences
        LoadPreferences();
    }
    /// <summary>
    /// OnStartup must run before SetValues because it builds the default description that the first
    /// presence shows.
    /// </summary>
    private void Start()
    {
        OnStartup();
        SetValues();
    }
    /// <summary>
    /// OnEnable runs before Start on first activation; startupDone keeps that first call from
    /// sending an unset description.
    /// </summary>
    private void OnEnable()
    {
        if (startupDone)
            SetValues();
    }
    private void OnDisable()
    {
        SavePreferences();
    }

    private bool startupDone = false;

    /// <summary>
    /// Reads into the backing fields directly so loading doesn't fire a refresh and save per flag;
    /// a missing key reads as 1, so every preference defaults to on.
    /// </summary>
    public void LoadPreferences()
    {
        _showRichPresence = (PlayerPrefs.GetInt("DRPC_show", 1) == 1);
        _displayDownloads = (PlayerPrefs.GetInt("DRPC_dispDown", 1) == 1);
        _displayDownloadInfo = (PlayerPrefs.GetInt("DRPC_dispDownInfo", 1) == 1);
        _displayPlaying = (PlayerPrefs.GetInt("DRPC_dispPlay", 1) == 1);
        _displayPlayingInfo = (PlayerPrefs.GetInt("DRPC_dispPlayInfo", 1) == 1);
        _displayRentavexUpdates = (PlayerPrefs.GetInt("DRPC_dispKolUp", 1) == 1);
        _displayRentavexUpdatesInfo = (PlayerPrefs.GetInt("DRPC_dispKolUpInfo", 1) == 1);
        //Check if there are logical failures to preferences
        if (!CheckPrefsLogic()) SavePreferences();
    }
    public void SavePreferences()
    {
        //Check if there are logical failures to preferences
        CheckPrefsLogic();
        //Save preferences
        PlayerPrefs.SetInt("DRPC_show", showRichPresence ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispDown", displayDownloads ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispDownInfo", displayDownloadInfo ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispPlay", displayPlaying ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispPlayInfo", displayPlayingInfo ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispKolUp", displayRentavexUpdates ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispKolUpInfo", displayRentavexUpdatesInfo ? 1 : 0);
    }
    /// <summary>
    /// Enforces the hierarchy top-down and returns false if anything had to change. Hiding the
    /// presence hides downloads, playing and updates, each info flag needs its parent, and
    /// closeAfterPlay forces playing off. The playing-info check must follow the closeAfterPlay
    /// check so both are cleared in one pass.
    /// </summary>
    public bool CheckPrefsLogic()
    {
        bool correct = true;
        //Parent to child aliasing fix
        if (!showRichPresence)
        {
            if (displayDownloads || displayPlaying || displayRentavexUpdates)
            {
                displayPlaying = displayRentavexUpdates = displayDownloads = false;
                correct = false;
            }
        }
        //Download More info dependence on Download
        if (!displayDownloads && displayDownloadInfo)
        {
            displayDownloadInfo = false;
            correct = false;
        }
        //Rentavex update info dependence on visible Rentavex updates
        if (!displayRentavexUpdates && displayRentavexUpdatesInfo)
        {
            displayRentavexUpdatesInfo = false;
            correct = false;
        }
        //Play disable close after play
        if (WindowManager.closeAfterPlay && displayPlaying)
        {
            displayPlaying = false;
            correct = false;
        }
        //Playing info visibility dependence on playing visibility
        if (!displayPlaying && displayPlayingInfo)
        {
            displayPlayingInfo = false;
            correct = false;
        }

        return correct;
    }
    /// <summary>
    /// Resets the activity to the launcher itself and forgets all registered managers; it reads
    /// RentavexVersionManager.instance, which must already exist.
    /// </summary>
    public void OnStartup()
    {
        type = Type.Rentavex;
        downloading = false;
        installing = false;
        description =  defDescription = "Rentavex Launcher " + RentavexVersionManager.instance.currentVersion.niceNumber(true);
        smallPicInfo = "";
        timeStart = -1;
        timeEnd = -1;
        updaterManagers.Clear();
        startupDone = true;
    }
    /// <summary>
    /// Rebuilds the activity on each call: defaults first, then the playing pass, then the download
    /// pass, so a download overrides the type, version and description set by a playing game.
    /// </summary>
    public void RefreshValues()
    {
        description = defDescription;
        smallPicInfo = "";
        timeEnd = 0;
        playing = false;
        downloading = false;
        installing = false;
        type = Type.Rentavex;

        //Playing
        if (displayPlaying)
        {
            //Search for know managers
            foreach (UpdaterManager um in updaterManagers)
            {
                // With several games playing, the last one in the list wins, since the loop
                // doesn't break.
                if (um.isPlaying)
                {
                    playing = true;
                    // The manager's game name must match a Type member, otherwise Enum.Parse
                    // throws.
                    type = (Type)Enum.Parse(typeof(Type), um.game.ToString());
                    version = um.currentVersion;
                    description = Localization.getDiscordRichPresence("game_playing", DiscordClientLang).Replace("{game}", type.ToString() + (version != null ? " " + version.niceNumber(true) : ""));
                    // timeStart is stamped only while it is 0, so a session keeps its first start
                    // time across refreshes; the reset just below returns it to 0 when no game
                    // plays or the info is hidden.
                    if (timeStart == 0 && displayPlayingInfo)
                        timeStart = DiscordTime.TimeNow();
                }
            }
        }
        if (!playing || !displayPlayingInfo)
            timeStart = 0;

        //Downloading/Installing
        if (displayDownloads)
        {
            foreach (UpdaterManager um in updaterManagers)
            {
                // canClose Yes means downloading and ReadyForInstall means installing; the first
                // manager in either state is used and the loop stops.
                if (um.canClose != UpdaterManager.YesNo.No)
                {
                    downloading = (um.canClose == UpdaterManager.YesNo.Yes);
                    installing = (um.canClose == UpdaterManager.YesNo.ReadyForInstall);
                    type = (Type)Enum.Parse(typeof(Type), um.game.ToString());
                    version = (um.onlineData != null ? um.onlineData.curVerNum : null);
                    //Get progress
                    if (displayDownloadInfo)
                    {
                        smallPicInfo = Round.RoundToDecimals(um.downloadPercentage, 2) + "%";
                        //If it's downloading, add the remaining time
                        if (um.timeRemaining != default && downloading)
                        {
                            // End time is now plus the remaining seconds, e.g. 90 seconds left at
                            // time T gives T + 90.
                            timeEnd = DiscordTime.AddTime(-1, (int)um.timeRemaining.TotalSeconds, 0, 0);
                        }
                    }
                    string actionString = Localization.getDiscordRichPresence(downloading ? "game_downloading" : "game_installing", DiscordClientLang);
                    description = actionString.Replace("{game}", type.ToString() + (version != null ? " " + version.niceNumber(true) : ""));
                    break;
                }
            }
        }

        // A hidden presence is cleared rather than updated, so no stale activity stays visible.
        if (showRichPresence)
        {
            SetValues();
        }
        else
        {
            ClearPresence(); 
        }
    }

    /// <summary>
    /// The state line shows the localized percentage only while downloading or installing; the
    /// small image key prefers downloading or installing over playing.
    /// </summary>
    public void SetValues()
    {
        //Try to update the presence. If activityManager is null, it may not exist yet => This may return false
        if (DiscordController.activityManager != null)
        {
            DiscordController.UpdatePresence(
                details: description,
                state: downloading || installing ? Localization.getDiscordRichPresence("state_percCompleted", DiscordClientLang).Replace("{perc}", smallPicInfo) : "",
                start: timeStart,
                end: timeEnd,

                largeImage: TypeToKey(type, version),
                largeText: TypeToName(type, version),

                smallImage: downloading || installing ? "downloading" : playing ? "playing" : "",
                smallText: smallPicInfo,

                partyId: "",
                size: 0,
                max: 0,
                match: "",
                join: "",
                spectate: ""
            );
        }
    }
    public void ClearPresence()
    {
        if (DiscordController.activityManager != null)
        {
            DiscordController.ClearPresence();
        }
    }

    /// <summary>
    /// Adds each manager once and subscribes three listeners. Each refreshes only when the
    /// preferences governing its event are on, and the download-data listener also requires that
    /// manager to be busy.
    /// </summary>
    public void RegisterManager(UpdaterManager um)
    {
        if (!updaterManagers.Contains(um))
        {
            updaterManagers.Add(um);
            um.updateStateCallback.AddListener((s)=> { if (showRichPresence && displayDownloads) RefreshValues(); });
            um.updateDownloadDataCallback.AddListener(()=> { if (showRichPresence && displayDownloadInfo && um.canClose != UpdaterManager.YesNo.No) RefreshValues(); });
            um.playStateChangedCallback.AddListener((b) => { if (showRichPresence && displayPlaying) RefreshValues(); });
            RefreshValues();
        }
    }

    /// <summary>
    /// Picks the Discord asset key. IFSCL keys carry major and minor version from 3.6 upwards: 3.6
    /// gives ifscl_36x and 4.0 gives ifscl_40x, while 3.5 or no version gives ifscl_unk. Any other
    /// type falls to the rentavex key.
    /// </summary>
    public string TypeToKey(Type t, Version v)
    {
        switch (t)
        {
            case Type.IFSCL:
                string curVer = "unk";
                if (v != null)
                    if (v.num1 > 3 || (v.num1 == 3 && v.num2 >= 6))
                        curVer = v.num1.ToString() + v.num2.ToString() + "x";
                return "ifscl_" + curVer;
            case Type.LyokoConquerors:
                return "lyokoconquerors";
            default:
            case Type.Rentavex:
                return "rentavex";
        }
    }
    /// <summary>
    /// Fills the localized action template with the game name and version. With no activity the
    /// template is just {game}, so the bare name comes back, and Rentavex uses defDescription
    /// instead of a version.
    /// </summary>
    public string TypeToName(Type t, Version v)
    {
        string localString = "{game}";
        if (downloading || playing || installing)
            localString = Localization.getDiscordRichPresence("game_" + (downloading ? "downloading" : playing ? "playing" : installing ? "installing" : ""), DiscordClientLang);
        switch (t)
        {
            case Type.IFSCL:
                return localString.Replace("{game}", ("IFSCL" + (v != null ? " " + v.niceNumber(true) : "")));
            case Type.LyokoConquerors:
                return localString.Replace("{game}", ("LyokoConquerors" + (v != null ? " " + v.niceNumber(true) : "")));
            default:
            case Type.Rentavex:
                return localString.Replace("{game}", defDescription);
        }
    }

    //Current App
    public enum Type { Rentavex, IFSCL, LyokoConquerors }
}
/// <summary>
/// Issue text keyed by language code.
/// </summary>
[Serializable] public class KnownIssue
{
    public KnownIssuesManager.Type type;
    public Dictionary<string, string> description = new Dictionary<string, string>();

    public KnownIssue(KnownIssuesManager.Type type, Dictionary<string, string> description)
    {
        this.type = type;
        this.description = description;
    }

    /// <summary>
    /// Falls back from the current language to the first entry of Localization.languages, then to
    /// NOT FOUND.
    /// </summary>
    public override string ToString()
    {
        if (!description.ContainsKey(Localization.language))
        {
            if (!description.ContainsKey(Localization.languages[0]))
            {
                return "NOT FOUND";
            }
            else
            {
                return description[Localization.languages[0]];
            }
        }
        else
        {
            return description[Localization.language];
        }
    }
}
/// <summary>
/// Helpers for the Unix-second timestamps the Discord activity uses.
/// </summary>
public static class DiscordTime
{
    public static long TimeNow()
    {
        return (long)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    /// <summary>
    /// Adds into the referenced value and always returns 0.
    /// </summary>
    [Obsolete("AddTime (ref) is deprecated. Use regular add time method instead.")]
    public static long AddTime(ref long time, int seconds, int minutes = 0, int hours = 0)
    {
        time += seconds;
        time += minutes * 60;
        time += hours * 3600;
        return 0;
    }

    /// <summary>
    /// A time of -1 means now, so -1 itself can't be offset; AddTime(-1, 30, 2) gives now + 150.
    /// </summary>
    public static long AddTime(long time = -1, int seconds = 0, int minutes = 0, int hours = 0)
    {
        if (time == -1) time = TimeNow();
        time += seconds;
        time += minutes * 60;
        time += hours * 3600;
        return time;
    }

    /// <summary>
    /// Follows the same -1 rule as AddTime, subtracting instead.
    /// </summary>
    public static long SubtractTime(long time = -1, int seconds = 0, int minutes = 0, int hours = 0)
    {
        if (time == -1) time = TimeNow();
        time -= seconds;
        time -= minutes * 60;
        time -= hours * 3600;
        return time;
    }
}
