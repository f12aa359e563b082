/*
 * Runs a known-issues button for one game that widens when hovered. Setup stores the game, update
 * flag and issues. UpdateTranslations then drops issues with empty text and sets the button's type
 * and label, or hides the object when none remain. Hovering sets an open flag that Update eases
 * into a 0-to-1 progress, and that progress drives the button width. A click shows a dialog
 * listing the issues.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class KnownIssuesManager : MonoBehaviour
{
    public Type type = Type.Generic;

    public Button button;
    RectTransform _buttonRT;
    RectTransform buttonRT
    {
        get
        {
            if (_buttonRT == null)
            {
                _buttonRT = button.GetComponent<RectTransform>();
            }
            return _buttonRT;
        }
    }
    public TMP_Text buttonText;
    public RectTransform textArea;

    public Image background;
    RectTransform _backgroundRT;
    RectTransform backgroundRT
    {
        get
        {
            if (_backgroundRT == null)
            {
                _backgroundRT = background.GetComponent<RectTransform>();
            }
            return _backgroundRT;
        }
    }

    public Image warningIcon;
    RectTransform _warningIconRT;
    RectTransform warningIconRT
    {
        get
        {
            if (_warningIconRT == null)
            {
                _warningIconRT = warningIcon.GetComponent<RectTransform>();
            }
            return _warningIconRT;
        }
    }

    public enum Type
    {
        Generic, Softlock, Crash
    }

    /// <summary>
    /// Seconds for a full open or close. At 0.5 and 60 fps, each frame moves openProgress by about
    /// 0.033, so a sweep takes roughly 30 frames.
    /// </summary>
    public float openTime = 0.5f;
    bool open = false;
    float openProgress = 0f;

    public Game game;
    public bool updateAvailable = false;
    public List<KnownIssue> issuesList = new List<KnownIssue>();

    public void Setup(Game game, bool updateAvailable, List<KnownIssue> issuesList)
    {
        this.game = game;
        this.updateAvailable = updateAvailable;
        this.issuesList = issuesList;

        // On a null or empty list the fields are still stored, but the object's active state is
        // left as it was.
        if (issuesList == null || issuesList.Count == 0)
        {
            Debug.LogWarning("KnownIssuesManager.Setup skipped because an empty list of issues was passed.");
            return;
        }

        UpdateTranslations();
        gameObject.SetActive(true);
        OnHoverExit();
        openProgress = 0f;
    }

    public void Hide()
    {
        game = Game.Nothing;
        updateAvailable = false;
        issuesList = null;
        gameObject.SetActive(false);
    }

    public void OnHoverEnter()
    {
        UpdateTranslations();
        // Rebuilds the text mesh now so preferredWidth matches the new label before Update starts
        // widening the button.
        buttonText.ForceMeshUpdate();
        open = true;
    }

    public void OnHoverExit()
    {
        open = false;
    }

    public void OnClick()
    {
        // The dialog text is the type name, an available or unavailable line, then one "- " line
        // per filtered issue. For example, Crash, true and issues A and B give Crash\navailable\n-
        // A\n- B.
        PopupsManager.Dialog.Show(DialogPopup.Type.KnownIssues, type + "\n" + (updateAvailable ? "available" : "unavailable") + "\n- " + string.Join("\n- ", GetFilteredIssues().ToArray()), delegate
        {
            Application.OpenURL(SideButton.GetCurrentLink(game, SideButton.TypeButton.Changelog, null));
        });
    }

    void Update()
    {
        // Progress moves toward 1 while hovered and toward 0 otherwise, clamped at both ends. The
        // width is recomputed only while progress is changing.
        if (open && openProgress < 1)
        {
            openProgress += Time.deltaTime / openTime;
            if (openProgress > 1)
            {
                openProgress = 1;
            }
            UpdateBackground();
        }
        else if (!open && openProgress > 0)
        {
            openProgress -= Time.deltaTime / openTime;
            if (openProgress < 0)
            {
                openProgress = 0;
            }
            UpdateBackground();
        }
    }

    public void UpdateBackground()
    {
        Vector2 btnRect = buttonRT.sizeDelta;
        // The width blends linearly between the collapsed and expanded size. With textArea width
        // -40, textArea x 20 and preferredWidth 100, progress 0 gives 20, 0.5 gives 80 and 1 gives
        // 140.
        btnRect.x = -textArea.sizeDelta.x - textArea.anchoredPosition.x*(1 - openProgress) + buttonText.preferredWidth*(openProgress);
        buttonRT.sizeDelta = btnRect;
    }

    List<KnownIssue> GetFilteredIssues()
    {
        List<KnownIssue> filteredIssues = new List<KnownIssue>();
        if (issuesList != null)
        {
            foreach (KnownIssue issue in issuesList)
            {
                // Issues whose ToString is null or empty are left out of both the dialog and the
                // type choice.
                if (!string.IsNullOrEmpty(issue.ToString()))
                {
                    filteredIssues.Add(issue);
                }
            }
        }
        return filteredIssues;
    }

    public void UpdateTranslations()
    {
        List<KnownIssue> filteredIssues = GetFilteredIssues();
        if (filteredIssues.Count <= 0)
        {
            Hide();
            return;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            OnHoverExit();
            openProgress = 0f;
        }

        // If every issue shares one type, the button keeps that type; any mix falls back to
        // Generic. Crash and Crash give Crash, while Crash and Softlock give Generic.
        Type newType = filteredIssues[0].type;
        foreach (KnownIssue issue in filteredIssues)
        {
            if (issue.type != newType)
            {
                newType = Type.Generic;
                break;
            }
        }

        type = newType;

        // The enum name is appended to the key, giving for example knownIssues_buttonSoftlock.
        buttonText.text = Localization.getPopup("knownIssues_button"+type);
    }
}
