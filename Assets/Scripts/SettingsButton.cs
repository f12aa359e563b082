/*
 * One row of the settings menu: a label plus a button that can also show a status icon. Setup
 * configures the row and wires its click to OnClick. OnClick first reports the click to the
 * settings popup, then flips Toggle rows, redraws the row and asks the popup to refresh the whole
 * menu. RefreshUI picks the icon and the button colors from type and value. Each color property
 * builds a new ColorBlock on every access, starting from Unity's defaults.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{
    public enum ActionType
    {
        Initialize,
        Click,
    }
    public enum ButtonType
    {
        Button,
        Toggle,
        Update,
        TickCross
    }

    public int id;
    public TMP_Text description;
    public Button button;
    public Image toggableImage;

    public ButtonType type;

    /// <summary>
    /// Its meaning depends on type. Toggle and TickCross treat 1 as on, Update maps 0, 1 and any
    /// other value to three icons, and Button rows ignore it.
    /// </summary>
    public int value;

    ColorBlock blueColors
    {
        get
        {
            ColorBlock colors = ColorBlock.defaultColorBlock;
            colors.normalColor = new Color32(12, 120, 135, 255);
            colors.highlightedColor = new Color32(53, 172, 172, 255);
            colors.pressedColor = new Color32(116, 221, 212, 255);
            colors.disabledColor = new Color32(152, 152, 152, 255);

            return colors;
        }
    }

    ColorBlock redColors
    {
        get
        {
            ColorBlock colors = ColorBlock.defaultColorBlock;
            colors.normalColor = new Color32(92, 9, 9, 255);
            colors.highlightedColor = new Color32(191, 70, 70, 255);
            colors.pressedColor = new Color32(255, 70, 70, 255);
            // The red, green and grey sets dim their disabled state with half alpha (128), while
            // the blue set uses an opaque grey.
            colors.disabledColor = new Color32(191, 70, 70, 128);

            return colors;
        }
    }

    ColorBlock greenColors
    {
        get
        {
            ColorBlock colors = ColorBlock.defaultColorBlock;
            colors.normalColor = new Color32(92, 200, 9, 255);
            colors.highlightedColor = new Color32(157, 222, 9, 255);
            colors.pressedColor = new Color32(174, 228, 132, 255);
            colors.disabledColor = new Color32(157, 222, 9, 128);

            return colors;
        }
    }

    ColorBlock greyColors
    {
        get
        {
            ColorBlock colors = ColorBlock.defaultColorBlock;
            colors.normalColor = new Color32(70, 74, 75, 255);
            colors.highlightedColor = new Color32(119, 126, 127, 255);
            colors.pressedColor = new Color32(5, 9, 9, 255);
            colors.disabledColor = new Color32(70, 74, 75, 128);

            return colors;
        }
    }

    public void Setup(string text, ButtonType setType = ButtonType.Button, int setValue = -1, bool dependsOn = true)
    {
        description.text = text;
        type = setType;
        if (type != ButtonType.Button)
        {
            // -1 means no value was given: Toggle defaults to 1 (ticked), Update to 0 (tick), and
            // TickCross stays at -1, which shows a cross. Button rows keep their previous value.
            if (setValue == -1)
                setValue = type == ButtonType.Toggle ? 1 : type == ButtonType.Update ? 0 : -1;

            value = setValue;
        }

        button.interactable = dependsOn;
        // Clearing the runtime listeners first keeps repeated Setup calls from stacking OnClick.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);

        RefreshUI();

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        // The popup is told before the value changes, so Action sees the value from before the
        // click.
        PopupsManager.Settings.Action(this, ActionType.Click);

        if (type == ButtonType.Toggle)
        {
            // Any value other than 0 becomes 0, so 1 becomes 0 and 0 becomes 1.
            this.value = this.value == 0 ? 1 : 0;
        }

        this.RefreshUI();
        PopupsManager.Settings.RefreshMenu();
    }

    public void RefreshUI()
    {
        // Every type except Button shows the icon, and those rows also narrow the label by 60
        // units to leave room for it.
        toggableImage.gameObject.SetActive(type != ButtonType.Button);
        ((RectTransform)this.description.transform).sizeDelta = new Vector2(type != ButtonType.Button ? -60 : 0, 0);

        ColorBlock colors = ColorBlock.defaultColorBlock;

        if (type == ButtonType.Toggle)
        {
            if (value == 1)
            {
                // Sprites are loaded by name from a Resources folder on every refresh.
                toggableImage.sprite = Resources.Load<Sprite>("Tick");
                colors = greenColors;
            }
            else
            {
                toggableImage.sprite = Resources.Load<Sprite>("Empty");
                colors = greyColors;
            }
        }
        else if (type == ButtonType.TickCross)
        {
            if (value == 1)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Tick");
                colors = greenColors;
            }
            else
            {
                toggableImage.sprite = Resources.Load<Sprite>("Cross");
                colors = redColors;
            }
        }
        else if (type == ButtonType.Update)
        {
            // Update rows show a green tick for 0, the obsolete icon for 1 and the deprecated icon
            // for any other value, both of the last two on red.
            if (value == 0)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Tick");
                colors = greenColors;
            }
            else if (value == 1)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Rentavex_Obsolete");
                colors = redColors;
            }
            else
            {
                toggableImage.sprite = Resources.Load<Sprite>("Rentavex_Deprecated");
                colors = redColors;
            }
        }
        else
        {
            toggableImage.sprite = null;
            colors = blueColors;
        }

        button.colors = colors;
    }
}
