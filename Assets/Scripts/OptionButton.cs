/*
 * Holds the settings for one menu button and applies them to a Unity Button in Setup. Setup copies
 * the colors and click event onto the button and looks up the label in the popup table, then the
 * generic table, then an "untranslated_" prefix. It then applies the chosen casing, widens the
 * button to fit the text and keeps the button in assignedButton.
 */
using Translations;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class OptionButton
{
    public enum TextMode
    {
        DoNotModify,
        FirstToUpper,
        ToUpper,
        ToLower
    }

    public string textID;
    public ColorBlock colors;
    public Color NormalColor;
    public Color HighlightedColor;
    public Color PressedColor;
    public Color DisabledColor;
    public bool interactable = true;
    public Button.ButtonClickedEvent action;
    public TextMode textMode;
    public Button assignedButton;

    /// <summary>
    /// Keeps FirstToUpper casing while letting callers pass interactable as the fourth positional
    /// argument, which the other constructor uses for textMode.
    /// </summary>
    public OptionButton(string _textID, ColorBlock _colors, Button.ButtonClickedEvent _action, bool _interactable)
    {
        this.textID = _textID;
        this.colors = _colors;
        this.action = _action;
        this.textMode = TextMode.FirstToUpper;
        this.interactable = _interactable;
    }

    public OptionButton(string _textID, ColorBlock _colors, Button.ButtonClickedEvent _action, TextMode _textMode = TextMode.FirstToUpper, bool _interactable = true)
    {
        this.textID = _textID;
        this.colors = _colors;
        this.action = _action;
        this.textMode = _textMode;
        this.interactable = _interactable;
    }

    public void Setup(Button b)
    {
        TMP_Text text = b.gameObject.GetComponentInChildren<TMP_Text>();

        b.colors = colors;
        // Assigns the event object itself, so listeners already on the button are dropped and
        // listeners later added to action also fire from this button.
        b.onClick = action;

        string txt = "";
        if (!string.IsNullOrEmpty(this.textID) && Popups.Instance.rowIDs.Contains(textID))
        {
            txt = Localization.getPopup(this.textID);
        }
        else if (!string.IsNullOrEmpty(this.textID) && Generic.Instance.rowIDs.Contains(textID))
        {
            txt = Localization.getGeneric(this.textID);
        }
        else if (!string.IsNullOrEmpty(this.textID) && this.textID.StartsWith("untranslated_"))
        {
            // 13 is the length of "untranslated_", so the rest of the ID is shown as literal text.
            txt = this.textID.Substring(13);
        }
        else
        {
            // Unresolved IDs show as "NF:" followed by the ID, e.g. "NF:quit"; a null or empty ID
            // gives just "NF:".
            txt = "NF:" + textID;
        }

        switch (textMode)
        {
            case TextMode.FirstToUpper:
                text.text = txt.FirstToUpper();
                break;
            case TextMode.ToUpper:
                text.text = txt.ToUpper();
                break;
            case TextMode.ToLower:
                text.text = txt.ToLower();
                break;
            case TextMode.DoNotModify:
            default:
                text.text = txt;
                break;
        }
        
        //Setup of the Button (to have one big continuous button without spaces)
        float rawWidth = text.preferredWidth + 20;
        // Width never goes below 153.9: a 100-wide label gives 120, which is raised to 153.9,
        // while a 200-wide label gives 220.
        float width = Mathf.Max(153.9f, rawWidth);

        RectTransform transform = b.gameObject.GetComponent<RectTransform>();
        // x becomes half the width, e.g. 110 for a width of 220, and y and the height are left
        // unchanged.
        transform.anchoredPosition = new Vector2(width / 2, transform.anchoredPosition.y);
        transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);

        b.interactable = this.interactable;

        assignedButton = b;
    }
}
