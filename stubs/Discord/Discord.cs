// Stands in for the Discord Game SDK (its C# binding and the Discord client behind it).
// Only the members the launcher's scripts call are here. A Discord instance can be made while a
// Discord client process (Discord, DiscordPTB or DiscordCanary) runs; the rich presence it is given
// is printed to standard output, and the locale is the user's own.
using System;
using System.Diagnostics;
using System.Globalization;

namespace Discord
{
    public enum CreateFlags
    {
        Default = 0,
        NoRequireDiscord = 1,
    }

    public enum Result
    {
        Ok = 0,
        ServiceUnavailable = 1,
        InvalidVersion = 2,
        LockFailed = 3,
        InternalError = 4,
        InvalidPayload = 5,
        InvalidCommand = 6,
        InvalidPermissions = 7,
        NotFetched = 8,
        NotFound = 9,
        Conflict = 10,
        InvalidSecret = 11,
        InvalidJoinSecret = 12,
        NoEligibleActivity = 13,
        InvalidInvite = 14,
        NotAuthenticated = 15,
        InvalidAccessToken = 16,
        ApplicationMismatch = 17,
        InvalidDataUrl = 18,
        InvalidBase64 = 19,
        NotFiltered = 20,
        LobbyFull = 21,
        InvalidLobbySecret = 22,
        InvalidFilename = 23,
        InvalidFileSize = 24,
        InvalidEntitlement = 25,
        NotInstalled = 26,
        NotRunning = 27,
    }

    public class ResultException : Exception
    {
        public readonly Result Result;

        public ResultException(Result result) : base(result.ToString())
        {
            Result = result;
        }
    }

    public delegate void UpdateActivityHandler(Result result);

    public delegate void ClearActivityHandler(Result result);

    public struct ActivityTimestamps
    {
        public long Start;
        public long End;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
        public string SmallImage;
        public string SmallText;
    }

    public struct PartySize
    {
        public int CurrentSize;
        public int MaxSize;
    }

    public struct ActivityParty
    {
        public string Id;
        public PartySize Size;
    }

    public struct ActivitySecrets
    {
        public string Match;
        public string Join;
        public string Spectate;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
        public ActivityParty Party;
        public ActivitySecrets Secrets;
        public bool Instance;
    }

    public class Discord : IDisposable
    {
        private static readonly string[] ClientProcessNames = { "Discord", "DiscordPTB", "DiscordCanary" };

        private readonly ActivityManager activityManager = new ActivityManager();
        private readonly ApplicationManager applicationManager = new ApplicationManager();
        private bool disposed;

        public Discord(long clientId, UInt64 flags)
        {
            // clientId and flags are ignored here, and any running client process is enough; in
            // the SDK the client id ties the instance to an application and the flags decide
            // whether a missing client is an error.
            if (!ClientIsRunning())
            {
                throw new ResultException(Result.NotRunning);
            }
        }

        public ActivityManager GetActivityManager()
        {
            return activityManager;
        }

        public ApplicationManager GetApplicationManager()
        {
            return applicationManager;
        }

        /// <summary>
        /// Nothing is queued here, because UpdateActivity and ClearActivity call their callbacks at
        /// once; in the SDK those callbacks wait for a later RunCallbacks.
        /// </summary>
        public void RunCallbacks()
        {
            if (disposed || !ClientIsRunning())
            {
                throw new ResultException(Result.NotRunning);
            }
        }

        public void Dispose()
        {
            disposed = true;
        }

        private static bool ClientIsRunning()
        {
            foreach (string name in ClientProcessNames)
            {
                Process[] processes = Process.GetProcessesByName(name);
                bool found = processes.Length > 0;
                foreach (Process process in processes)
                {
                    process.Dispose();
                }
                if (found)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class ActivityManager
    {
        internal ActivityManager()
        {
        }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            Console.WriteLine("[Discord] presence: details=\"" + activity.Details
                + "\" state=\"" + activity.State
                + "\" large=\"" + activity.Assets.LargeText
                + "\" small=\"" + activity.Assets.SmallText
                + "\" start=" + activity.Timestamps.Start
                + " end=" + activity.Timestamps.End);
            if (callback != null)
            {
                callback(Result.Ok);
            }
        }

        public void ClearActivity(ClearActivityHandler callback)
        {
            Console.WriteLine("[Discord] presence cleared");
            if (callback != null)
            {
                callback(Result.Ok);
            }
        }
    }

    public class ApplicationManager
    {
        internal ApplicationManager()
        {
        }

        public string GetCurrentLocale()
        {
            // This is the operating system's UI culture, or en-US for the invariant culture, where
            // the SDK gives the locale set in the user's Discord client.
            string name = CultureInfo.CurrentUICulture.Name;
            if (string.IsNullOrEmpty(name))
            {
                return "en-US";
            }
            return name;
        }
    }
}
