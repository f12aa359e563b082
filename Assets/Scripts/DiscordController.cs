/*
 * Owns the app's single Discord Game SDK connection. Awake keeps the first instance across scene
 * loads and connects only if a Discord desktop process is found. Start retries a failed
 * connection, Update pumps SDK callbacks every frame, and OnDestroy disposes the connection. The
 * SDK object and its activity and application managers sit in static fields, so the static
 * UpdatePresence and ClearPresence, and other components, reach them without a reference; both
 * return false while Discord isn't running or no activity manager exists.
 */
using Discord;
using System.Diagnostics;
using UnityEngine;
// This script is intended to be run in a scene that is available during the first scene you run for best results.
public class DiscordController : MonoBehaviour
{
    //Discord application id (placeholder)
    private const long DiscordApplicationId = 0;

    public static DiscordController instance;
    //Discord instance variable
    public static Discord.Discord discord;
    public static ActivityManager activityManager;
    public static ApplicationManager applicationManager;
    public void Awake()
    {
        // Later copies of this object are destroyed, so the static fields belong to the first one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            //Setup the discord API if it is running
            if (DiscordIsRunning)
            {
                Setup();
            }
            else
            {
                // Without Discord, the DiscordRichPresence on this object is still registered as
                // its instance; deactivating the object then stops Start and Update here from
                // running.
                DiscordRichPresence.instance = gameObject.GetComponent<DiscordRichPresence>();
                gameObject.SetActive(false);
            }
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    //Setup Discord; wrapped in a function to allow retry
    public void Setup()
    {
        try
        {
            discord = new Discord.Discord(DiscordApplicationId, (System.UInt64)Discord.CreateFlags.NoRequireDiscord);
        }
        catch(ResultException ex)
        {
            UnityEngine.Debug.LogWarning("Couldn't create a Discord Game SDK instance. DiscordGameSDK has been disabled");
            DiscordRichPresence.instance = gameObject.GetComponent<DiscordRichPresence>();
            // A "NotRunning" failure leaves the object active, so Start calls Setup once more; any
            // other failure deactivates it.
            if (ex.Message != "NotRunning")
            {
                gameObject.SetActive(false);
            }
            return;
        }

        //Managers
        activityManager = discord.GetActivityManager();
        // Managers are fetched only after a successful creation; while they stay null,
        // UpdatePresence and ClearPresence return false.
        applicationManager = discord.GetApplicationManager();
    }

    /// <summary>
    /// Runs after Awake, so it retries Setup when no connection was made there; no further retries
    /// follow.
    /// </summary>
    public void Start()
    {
        //Try to re-setup this gameObject if it didn't work earlier
        if (discord == null)
        {
            Setup();
        }
    }

    private void OnDestroy()
    {
        if (discord != null)
            discord.Dispose();
    }

    /// <summary>
    /// Builds an Activity from the arguments, with timestamps in Unix seconds as DiscordTime makes
    /// them; zero and empty values are passed on as given.
    /// </summary>
    public static bool UpdatePresence(string details, string state = "", long start = 0, long end = 0, string largeImage = "", string largeText = "", string smallImage = "", string smallText = "", string partyId = "", int size = 0, int max = 0, string match = "", string join = "", string spectate = "")
    {
        // Every call enumerates processes through DiscordIsRunning before touching the SDK.
        if (!DiscordIsRunning)
            return false;

        Discord.Activity activity = new Discord.Activity
        {
            State = state,
            Details = details,
            Timestamps =
            {
                Start = start,
                End = end,
            },
            Assets =
            {
                LargeImage = largeImage,
                LargeText = largeText,
                SmallImage = smallImage,
                SmallText = smallText,
            },
            Party =
            {
                Id = partyId,
                Size =
                {
                    CurrentSize = size,
                    MaxSize = max,
                },
            },
            Secrets =
            {
                Match = match,
                Join = join,
                Spectate = spectate
            },
            Instance = true,
        };
        bool output = false;
        if (activityManager == null)
        {
            UnityEngine.Debug.LogWarning("DiscordGameSDK: No reference to activityManager");
            return output;
        }
        // output is written only inside the result callback, set to true for Result.Ok.
        activityManager.UpdateActivity(activity, (res) =>
        {
            if (res == Result.Ok)
            {
                output = true;
            }
            else
            {
                output = false;
            }
        });
        return output;
    }

    public static bool ClearPresence()
    {
        if (!DiscordIsRunning)
            return false;

        bool output = false;
        if (activityManager == null)
        {
            UnityEngine.Debug.LogWarning("DiscordGameSDK: No reference to activityManager");
            return output;
        }
        activityManager.ClearActivity((result) =>
        {
            if (result == Result.Ok)
            {
                output = true;
            }
            else
            {
                output = false;
            }
        });
        return output;
    }

    //Updates discord's state and error handles
    private void Update()
    {
        // Logs a warning on every frame while no connection exists.
        if (discord == null)
        {
            UnityEngine.Debug.LogWarning("DiscordGameSDK: No reference to discord");
            return;
        }
        try
        {
            discord.RunCallbacks();
        }
        catch(ResultException ex)
        {
            // A "NotRunning" error is ignored so the loop keeps going; any other error deactivates
            // the object, which stops these per-frame calls.
            if(ex.Message != "NotRunning")
            {
                UnityEngine.Debug.LogWarning("DiscordGameSDK error: "+ex.Message+" (result): "+ex.Result.ToString()+"\nThe plugin will now close");
                gameObject.SetActive(false); ;
            }
        }
    }

    public static bool DiscordIsRunning
    {
        // True if a process named Discord, DiscordPTB or DiscordCanary exists.
        get { return Process.GetProcessesByName("Discord").Length > 0 || Process.GetProcessesByName("DiscordPTB").Length > 0 || Process.GetProcessesByName("DiscordCanary").Length > 0; }
    }
}
