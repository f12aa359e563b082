/*
 * Groups known issues by build version: Add creates a version's list on first use and appends to
 * it, and Get returns that stored list or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnownIssuesList
{
    private Dictionary<Version,List<KnownIssue>> buildsList = new Dictionary<Version, List<KnownIssue>>();

    public void Add(Version version, KnownIssue issue)
    {
        if (!buildsList.ContainsKey(version))
        {
            buildsList.Add(version, new List<KnownIssue>());
        }
        buildsList[version].Add(issue);
    }

    public List<KnownIssue> Get(Version version)
    {
        if (version == null)
        {
            Debug.LogError("Cannot return issues for \"null\" version");
            return null;
        }

        if (buildsList.ContainsKey(version))
        {
            // Callers get the stored list itself, so editing it changes these entries.
            return buildsList[version];
        }
        else
        {
            return null;
        }
    }
}
