/*
 * Stores downloaded data per game in a static registry, and each game's entry keeps its own data
 * per Platform. The data properties of OnlineDataGame forward to the entry for the constant
 * PlatformCurrent. When that entry is missing they return a default and discard writes, so the
 * platform entry must exist before values are assigned through them. OnlineDataGamePlatform,
 * UnsupVerData and PatchData are plain serializable records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OnlineData
{
    /// <summary>
    /// Created on the first Set. Before that, Get returns null and Clear does nothing.
    /// </summary>
    private static Dictionary<Game, OnlineDataGame> gamesData;
    
    /// <summary>
    /// A constant, so every forwarding property reads the Linux entry.
    /// </summary>
    public const Platform PlatformCurrent = Platform.Linux;

    public static void Set(Game game, OnlineDataGame odg)
    {
        if (gamesData == null) { gamesData = new Dictionary<Game, OnlineDataGame>(); }

        if (!gamesData.ContainsKey(game))
        {
            gamesData.Add(game, odg);
            return;
        }

        // An existing entry is replaced, not merged.
        gamesData[game] = odg;
    }

    public static OnlineDataGame Get(Game game)
    {
        if (gamesData == null) { return null; }
        if (!gamesData.ContainsKey(game)) { return null; }

        return gamesData[game];
    }

    public static void Clear()
    {
        if (gamesData != null)
            gamesData.Clear();
    }

}

[Serializable]
public class OnlineDataGame
{
    /// <summary>
    /// These fields live on the game itself and are not split by platform.
    /// </summary>
    public bool anyPlatformAvailable = false;

    public string trailerID;
    public Sprite trailerPic;

    public string trailerListID;

    public Version curVerNum
    {
        get
        {
            if (currentPlatform == null)
            {
                // Returns a zero version rather than null so callers can compare it.
                // RentavexVersionManager treats zero as no known release.
                return new Version(0);
            }
            return currentPlatform.curVerNum;
        }
        set
        {
            if (currentPlatform != null)
            {
                // Without a current-platform entry the value is dropped silently; every forwarding
                // setter below behaves the same way.
                currentPlatform.curVerNum = value;
            }
        }
    }

    public Version earSupVerNum
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.earSupVerNum;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.earSupVerNum = value;
            }
        }
    }

    public UnsupVerData[] unsupVer
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.unsupVer;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.unsupVer = value;
            }
        }
    }

    public string URL
    {
        get
        {
            // Returns an empty string rather than null, so URL.Trim in RentavexVersionManager
            // works when the platform entry is missing.
            if (currentPlatform == null)
            {
                return "";
            }
            return currentPlatform.URL;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.URL = value;
            }
        }
    }

    public long downloadSize
    {
        get
        {
            if (currentPlatform == null)
            {
                // Zero stands for an unknown size. When RentavexVersionManager sees it, it waits
                // for a downloadSize update.
                return 0;
            }
            return currentPlatform.downloadSize;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.downloadSize = value;
            }
        }
    }

    public PatchData[] patches
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.patches;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.patches = value;
            }
        }
    }

    public bool encrypted
    {
        get
        {
            if (currentPlatform == null)
            {
                return false;
            }
            return currentPlatform.encrypted;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.encrypted = value;
            }
        }
    }

    public string versionIcon
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.versionIcon;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.versionIcon = value;
            }
        }
    }

    public Sprite versionIconSpr
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.versionIconSpr;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.versionIconSpr = value;
            }
        }
    }

    public string versionLogo
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.versionLogo;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.versionLogo = value;
            }
        }
    }

    public Sprite versionLogoSpr
    {
        get
        {
            if (currentPlatform == null)
            {
                return null;
            }
            return currentPlatform.versionLogoSpr;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.versionLogoSpr = value;
            }
        }
    }

    public OnlineDataGamePlatform currentPlatform
    {
        get
        {
            // Looked up on every access, so adding the platform entry later makes all forwarding
            // properties work at once.
            if (!platformDependentData.ContainsKey(OnlineData.PlatformCurrent))
            {
                return null;
            }
            return platformDependentData[OnlineData.PlatformCurrent];
        }
    }

    public KnownIssuesList knownIssues
    {
        get
        {
            if (currentPlatform == null)
            {
                // Null here, whereas a present platform entry starts with an empty list.
                return null;
            }
            return currentPlatform.knownIssues;
        }
        set
        {
            if (currentPlatform != null)
            {
                currentPlatform.knownIssues = value;
            }
        }
    }

    public Dictionary<Platform, OnlineDataGamePlatform> platformDependentData = new Dictionary<Platform, OnlineDataGamePlatform>();

    /// <summary>
    /// Starts with an empty delegate so invoking it never hits null. Handlers receive a string, and
    /// RentavexVersionManager's handler reacts only to downloadSize.
    /// </summary>
    public UnityAction<string> onDataUpdate = delegate { };

}

[Serializable]
public class OnlineDataGamePlatform
{
    /// <summary>
    /// Defaults to zero, matching the fallback of the forwarding getter.
    /// </summary>
    public Version curVerNum = new Version(0);
    public Version earSupVerNum;

    public UnsupVerData[] unsupVer;

    public string URL = "";

    public long downloadSize;

    public PatchData[] patches;

    public string versionIcon;
    public Sprite versionIconSpr;

    public string versionLogo;
    public Sprite versionLogoSpr;

    /// <summary>
    /// Each platform entry starts with its own empty issues list.
    /// </summary>
    public KnownIssuesList knownIssues = new KnownIssuesList();

    public bool encrypted;
}

[Serializable]
public class UnsupVerData
{
    /// <summary>
    /// Matched against the running launcher version. When includeRentavex is set,
    /// RentavexVersionManager also clears the update URL on a match.
    /// </summary>
    public Version version = null;
    public bool includeRentavex = false;
}

[Serializable]
public class PatchData
{
    public Version version;
    public bool versionPlus;
    public string URL;
    public long downloadSize;
}
