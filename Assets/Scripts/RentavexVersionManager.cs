/*
 * Checks the launcher's own build against downloaded data and exposes the result as a state. Awake
 * parses the running version, and Start or Refresh calls Initialize, which resets the state and
 * runs getOnlineVersionData. That coroutine waits on OnlineDataRetriever and maps its outcome to a
 * state. On success, it hands the Game.Nothing entry to SetStateWithOnlineData for the version
 * comparison. Writes through the state property fire updateStateCallback, and Update pins the
 * download percentage for settled states.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class RentavexVersionManager : MonoBehaviour
{
    public static RentavexVersionManager instance;

    public class StateEvent : UnityEvent<State> {}
    /// <summary>
    /// Assigning the field directly skips updateStateCallback. The property invokes it on every
    /// set, even when the value is unchanged.
    /// </summary>
    public State _state = State.Connecting;
    public State state 
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            updateStateCallback.Invoke(value);
        }
    }
    public StateEvent updateStateCallback = new StateEvent();

    public Version currentVersion = new Version(0);
    public OnlineDataGame onlineData;

    public bool checkDone = false;

    public SelfUpdaterUI UI { get { return PopupsManager.SelfUpdater; } }

    public float downloadPercentage
    {
        get
        {
            return UI.downloadPercentage;
        }
        set
        {
            UI.downloadPercentage = value;
            if (!canClose)
            {
                updateDownloadDataCallback.Invoke();
            }
        }
    }
    public bool canClose { get { return true; } }
    public UnityEvent updateDownloadDataCallback;
    public string errorCode;

    IEnumerator getOnlineVersionData()
    {

        // Starts the retriever only when it is neither done nor already connecting, then yields
        // until it leaves Connecting.
        if (OnlineDataRetriever.state != OnlineDataRetriever.State.Obtained)
        {
            if (OnlineDataRetriever.state != OnlineDataRetriever.State.Connecting)
            {
                OnlineDataRetriever.Initialize();
            }
            yield return new WaitUntil(() => OnlineDataRetriever.state != OnlineDataRetriever.State.Connecting);
        }

        switch (OnlineDataRetriever.state)
        {
            case OnlineDataRetriever.State.NoConnexion:
                {
                    state = State.NoConnexion;
                }
                break;
            case OnlineDataRetriever.State.Obtained:
                {
                    // The launcher's own build data is stored under Game.Nothing.
                    OnlineDataGame odgML = OnlineData.Get(Game.Nothing);
                    if (odgML == null)
                    {
                        errorCode = "Rentavex build not found on the downloaded data.";
                        state = State.Error;
                        downloadPercentage = 0;
                        yield break;
                    }
                    onlineData = odgML;

                    if (onlineData.downloadSize == 0)
                    {
                        // The lambda captures the variable, which holds the combined delegate that
                        // was subscribed by the time the lambda runs. So -= removes exactly that
                        // handler after the first downloadSize notice.
                        UnityAction<string> updateDownloadSize = delegate { };
                        updateDownloadSize += delegate (string type)
                        { 
                            if (type == "downloadSize")
                            {
                                // Fires the current state again so listeners see it once the size
                                // is known.
                                updateStateCallback.Invoke(state);
                                onlineData.onDataUpdate -= updateDownloadSize;
                            }
                        };

                        onlineData.onDataUpdate += updateDownloadSize;
                    }

                    // Marks the check as finished; Initialize clears the flag again.
                    checkDone = true;
                    SetStateWithOnlineData(true);
                }
                break;
            case OnlineDataRetriever.State.Error:
                {
                    errorCode = OnlineDataRetriever.errorCode;
                    state = State.Error;
                }
                break;
            case OnlineDataRetriever.State.MaintenanceMode:
                {
                    state = State.MaintenanceMode;
                }
                break;
        }
    }

    private void DownloadUpdate()
    {
        // With an empty URL the check restarts. SetStateWithOnlineData then sees null onlineData,
        // leaves the state at Connecting, and only re-initializes UpdaterManagers stuck in
        // KLUnsupported.
        if (onlineData.URL.Trim() == "") // You shouldn't be able to install but well
        {
            Debug.Log("Trying to download an update for the Rentavex Launcher: updateURL is empty");
            // Iterate again if the URL was empty
            Initialize();
            SetStateWithOnlineData();
            return;
        }

        Debug.Log("Opening URL for manual download (platform doesn't support automatic downloads): " + onlineData.URL);
        Application.OpenURL(onlineData.URL);
    }
    
    private void Awake()
    {
        instance = this;
        
        currentVersion = Version.CreateFromFullNumber(Application.version);
    }

    void Start()
    {
        if (!checkDone)
        {
            Initialize();
        }

        // The SetupDelete preference holds a file path to delete at startup. The key is removed
        // only after the deletion succeeds, so a failed deletion is retried on the next launch.
        if (PlayerPrefs.HasKey("SetupDelete"))
        {
            try
            {
                File.Delete(PlayerPrefs.GetString("SetupDelete"));
                PlayerPrefs.DeleteKey("SetupDelete");
            }
            catch (Exception e)
            {
                Debug.Log("Couldn't delete an installer previously created: " + PlayerPrefs.GetString("SetupDelete") + "\n" + e.Message);
            }
        }
    }

    public void Initialize()
    {
        // Stopping the earlier coroutine keeps an older check from overwriting the new state.
        StopAllCoroutines();
        state = State.Connecting;
        onlineData = null;
        checkDone = false;
        StartCoroutine(getOnlineVersionData());
    }

    public void Refresh()
    {
        // Unlike Initialize alone, this also resets the shared retriever first.
        OnlineDataRetriever.Reset();
        Initialize();
    }

    void Update()
    {
        // Each frame pins the percentage: 0 for NoConnexion, Obsolete and Unsupported, and 100 for
        // Updated and MaintenanceMode. Connecting and Error are left as they are.
        if (downloadPercentage != 0)
        {
            if (state == State.NoConnexion || state == State.Obsolete || state == State.Unsupported)
            {
                downloadPercentage = 0;
            }
        }
        if (downloadPercentage != 100)
        {
            if (state == State.Updated || state == State.MaintenanceMode)
            {
                downloadPercentage = 100;
            }
        }
    }

    public enum State
    {
        NoConnexion,
        Connecting,
        Updated,
        Obsolete,
        Error,
        Unsupported,
        MaintenanceMode
    }

    /// <summary>
    /// The checks run in order. An exact match in the unsupported list wins first. Next, a zero or
    /// not-newer online version means Updated. Otherwise earSupVerNum decides. With current 1.2 and
    /// online 1.3, an earliest supported version of 1.0 gives Obsolete and 1.5 gives Unsupported.
    /// </summary>
    public void SetStateWithOnlineData(bool showPopup = false)
    {
        if (onlineData != null)
        {
            if (onlineData.unsupVer != null)
            {
                foreach (UnsupVerData unsup in onlineData.unsupVer)
                {
                    if (unsup.version == currentVersion)
                    {
                        if (unsup.includeRentavex)
                        {
                            // Clearing the URL makes a later StartDownload restart the check
                            // instead of opening a link.
                            onlineData.URL = "";
                        }
                        foreach (UpdaterManager um in GameObject.FindObjectsOfType<UpdaterManager>())
                        {
                            um.Initialize();
                        }
                        state = State.Unsupported;
                        if (showPopup)
                            UI.Show();
                        return;
                    }
                }
            }

            if (onlineData.curVerNum <= currentVersion || onlineData.curVerNum == new Version(0))
            {
                state = State.Updated;
            }
            else
            {
                if (onlineData.earSupVerNum <= currentVersion)
                {
                    state = State.Obsolete;
                }
                else
                {
                    foreach (UpdaterManager um in GameObject.FindObjectsOfType<UpdaterManager>())
                    {
                        um.Initialize();
                    }
                    state = State.Unsupported;
                }
                if (showPopup)
                    UI.Show();
            }
        }
        // This also runs when onlineData is null. Any UpdaterManager left in KLUnsupported is
        // re-initialized once the launcher is no longer Unsupported.
        if (state != State.Unsupported)
        {
            foreach (UpdaterManager um in GameObject.FindObjectsOfType<UpdaterManager>())
            {
                if (um.state == UpdaterManager.State.KLUnsupported)
                {
                    um.Initialize();
                }
            }
        }
    }

    public void SafePopup(string msg)
    {
        // If the languages popup is open, it is closed before the info dialog is shown.
        if (PopupsManager.Languages.gameObject.activeSelf)
        {
            PopupsManager.Languages.Cancel();
        }
        PopupsManager.Dialog.Show(DialogPopup.Type.Info,msg);
        return;
    }

    public static void UpdateRentavex()
    {
        // French picks the www host; every other language picks the en host.
        Application.OpenURL("https://" + (Localization.language == "fr" ? "www" : "en") + ".launcher-site.example/ifscl/download.cl");
    }

    public void UpdateTranslations()
    {
        // Receiver for the Localization broadcast. When online data is present, re-evaluating
        // without a popup fires updateStateCallback again.
        SetStateWithOnlineData();
    }

    public void UpdateInternet()
    {
        WindowManager.CallRefresh();
    }

    public void StartDownload()
    {
        DownloadUpdate();
    }
}
