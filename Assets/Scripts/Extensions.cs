/*
 * FirstToUpper capitalizes the first character and lowercases the rest. CreateEvent removes and
 * then re-adds a non-null listener so that a repeated call does not stack it, returning the event
 * for chaining.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public static class Extensions
{
    public static string FirstToUpper(this string str)
    {
        return str.Substring(0, 1).ToUpper() + str.Substring(1).ToLower();
    }

    public static Button.ButtonClickedEvent CreateEvent(this Button.ButtonClickedEvent e, UnityAction a)
    {
        if (a != null)
        {
            e.RemoveListener(a);
            e.AddListener(a); //if in editor mode the amount of "listeners" is cumulative
        }
        return e;
    }
}
