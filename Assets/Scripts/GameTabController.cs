/*
 * Builds a row of game tabs when two or more games are active; each tab calls back with its game
 * name and marks itself selected. With fewer games the bar is hidden, yet the first game is still
 * marked selected.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class GameTabController : MonoBehaviour
{
    public GameObject prefab;
    public GameObject prefabFill;
    public LayoutGroup layout;
    private CanvasGroup _cg;
    public CanvasGroup cg
    {
        get
        {
            if (_cg == null)
            {
                _cg = GetComponent<CanvasGroup>();
            }
            return _cg;
        }
        set
        {
            _cg = value;
        }
    }
    public List<Button> buttons;
    public void Setup(List<string> activeGames, UnityAction<string> buttonAction)
    {
        if (activeGames.Count >= 2)
        {
            gameObject.SetActive(true);
            foreach (var s in activeGames)
            {
                // Once the layout holds more than one child, a filler goes in before each tab;
                // filler and tab both move one sibling back to stay ahead of the last existing
                // child.
                if (layout.transform.childCount > 1)
                {
                    GameObject fillObj = Instantiate(prefabFill, layout.transform);
                    fillObj.name = prefabFill.name;
                    fillObj.SetActive(true);
                    fillObj.transform.SetSiblingIndex(fillObj.transform.GetSiblingIndex() - 1);
                }
                GameObject obj = Instantiate(prefab, layout.transform);
                obj.name = s;
                // Splits camel case for the label, e.g. LyokoConquerors becomes Lyoko Conquerors.
                obj.GetComponentInChildren<TMP_Text>().text = Regex.Replace(Regex.Replace(s, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2"), @"(\p{Ll})(\P{Ll})", "$1 $2");
                Button bT = obj.GetComponent<Button>();
                bT.onClick.AddListener(() => { buttonAction.Invoke(s); RefreshButtonsAppearence(s); });
                buttons.Add(bT);
                obj.transform.SetSiblingIndex(obj.transform.GetSiblingIndex() - 1);
                obj.SetActive(true);
            }

            // Toggling the layout and forcing canvas updates makes it recalculate with the new
            // children at once.
            layout.enabled = false;
            Canvas.ForceUpdateCanvases();
            layout.enabled = true;
            Canvas.ForceUpdateCanvases();
        }
        else
        {
            gameObject.SetActive(false);
        }
        RefreshButtonsAppearence(activeGames[0]);
    }

    /// <summary>
    /// Static, so the first non-null tab sprite seen is shared by every tab bar.
    /// </summary>
    private static Sprite tabBack;

    public void RefreshButtonsAppearence(string s)
    {
        foreach (var b in buttons)
        {
            var iT = b.GetComponent<Image>();
            if (tabBack == null)
                if (iT.sprite != null)
                    tabBack = iT.sprite;
            // The tab named s gets the cached sprite and a disabled target graphic; every other
            // tab gets no sprite and an enabled one.
            b.targetGraphic.enabled = (b.gameObject.name != s);
            iT.sprite = (b.gameObject.name != s) ? null : tabBack;
        }
    }
    public void RefreshAvailability(bool onOff)
    {
        cg.interactable = onOff;
    }
}
