/*
 * Shows one of five action buttons at a time, with Previous and Next to cycle among those whose
 * flag is on. The Switch methods flip a flag and call AfterSwitch, which shows the first button
 * turned on, moves off one turned off, and updates Previous and Next. ShowPrev and ShowNext step
 * through the flags with wrap-around, and Set jumps to an index. CheckButtons hides any visible
 * button whose flag is off and falls back to the first active one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class OptionsCarrousel : MonoBehaviour
{
    public Button Previous, Next, Install, Update, Repair, Uninstall, Cancel;
    /// <summary>
    /// Indexes into buttons and actives, and both lists use this same order.
    /// </summary>
    public static int INSTALL = 0, UPDATE = 1, REPAIR = 2, UNINSTALL = 3, CANCEL = 4;
    private TMP_Text InstallT, UpdateT, RepairT, UninstallT, CancelT;

    /// <summary>
    /// Both lists are rebuilt on every access, so they follow the current fields.
    /// </summary>
    List<Button> buttons => new List<Button> { Install, Update, Repair, Uninstall, Cancel };
    List<bool> actives => new List<bool> { install, update, repair, uninstall, cancel };

    public bool install, update, repair, uninstall, cancel; //starts all false

    public int curIndex; //index from Install to Cancel
    int activeButtons { get { int ret = 0; foreach (bool a in actives) { if (a) ret++; } return ret; } }

    void Awake()
    {
        InstallT = Install.GetComponentInChildren<TMP_Text>();
        UpdateT = Update.GetComponentInChildren<TMP_Text>();
        RepairT = Repair.GetComponentInChildren<TMP_Text>();
        UninstallT = Uninstall.GetComponentInChildren<TMP_Text>();
        CancelT = Cancel.GetComponentInChildren<TMP_Text>();

        foreach (Button b in buttons)
            b.gameObject.SetActive(false);

        Previous.gameObject.SetActive(false);
        Next.gameObject.SetActive(false);
    }

    public void UpdateTranslations()
    {
        InstallT.text = Localization.getUpdaterManager("install", "");
        UpdateT.text = Localization.getUpdaterManager("update", "");
        RepairT.text = Localization.getUpdaterManager("repair", "");
        UninstallT.text = Localization.getUpdaterManager("uninstall", "");
        CancelT.text = Localization.getGeneric("cancel", "");
    }

    public void SwitchInstall(bool b)
    {
        if (install == b) return;
        install = b;
        AfterSwitch(INSTALL, b);
    }

    public void SwitchUpdate(bool b)
    {
        if (update == b) return;
        update = b;
        AfterSwitch(UPDATE, b);
    }

    public void SwitchRepair(bool b)
    {
        if (repair == b) return;
        repair = b;
        AfterSwitch(REPAIR, b);
    }

    public void SwitchUninstall(bool b)
    {
        if (uninstall == b) return;
        uninstall = b;
        AfterSwitch(UNINSTALL, b);
    }

    public void SwitchCancel(bool b)
    {
        if (cancel == b) return;
        cancel = b;
        AfterSwitch(CANCEL, b);
    }

    public void AfterSwitch(int curInd, bool action)
    {
        //toggle previous-next buttons
        Previous.gameObject.SetActive(activeButtons > 1);
        Next.gameObject.SetActive(activeButtons > 1);

        // When this is the only active button, ShowPrev and ShowNext each wrap back to curInd, so
        // it ends up shown.
        if (action && activeButtons == 1)
        {
            curIndex = curInd;
            ShowPrev();
            ShowNext();
        }

        // Turning one off while others remain moves to the next active button.
        if (!action && activeButtons != 0)
            ShowNext();

        CheckButtons();
    }

    public void ShowPrev()
    {
        buttons[curIndex].gameObject.SetActive(false);
        if (activeButtons <= 0)
            return;

        int tmp = curIndex;
        curIndex--;
        if (curIndex < 0) curIndex = buttons.Count - 1;
        // Walks backwards with wrap-around until it reaches an active index or the start. If no
        // other button is active it stops on the start, and CheckButtons hides that button again
        // if its flag is off.
        while (!actives[curIndex] && curIndex != tmp)
        {
            curIndex--;
            if (curIndex < 0) curIndex = buttons.Count - 1;
        }
        buttons[curIndex].gameObject.SetActive(true);
        CheckButtons();
    }

    public void ShowNext()
    {
        buttons[curIndex].gameObject.SetActive(false);
        if (activeButtons <= 0)
            return;

        int tmp = curIndex;
        curIndex++;
        if (curIndex == buttons.Count) curIndex = 0;
        while(!actives[curIndex] && curIndex != tmp)
        {
            curIndex++;
            if (curIndex == buttons.Count) curIndex = 0;
        }
        buttons[curIndex].gameObject.SetActive(true);
        CheckButtons();
    }

    /// <summary>
    /// force turns the flag on directly, without AfterSwitch. The index is clamped, so Set(7) lands
    /// on Cancel (4).
    /// </summary>
    public void Set(int index, bool force = false)
    {
        buttons[curIndex].gameObject.SetActive(false);
        if (activeButtons <= 0 && !force)
            return;

        curIndex = Mathf.Clamp(index, 0, buttons.Count - 1);
        if (force)
        {
            if (curIndex == INSTALL) install = true;
            else if (curIndex == UPDATE) update = true;
            else if (curIndex == REPAIR) repair = true;
            else if (curIndex == UNINSTALL) uninstall = true;
            else cancel = true;
        }
        if (actives[curIndex])
            buttons[curIndex].gameObject.SetActive(true);
        CheckButtons();
    }

    public void CheckButtons()
    {
        int i = 0;
        bool atLeast = false;
        foreach (Button b in buttons)
        {
            if (b.gameObject.activeSelf && !actives[i])
                b.gameObject.SetActive(false);
            else if (b.gameObject.activeSelf)
                atLeast = true;
            i++;
        }

        //toggle previous-next buttons
        Previous.gameObject.SetActive(activeButtons > 1);
        Next.gameObject.SetActive(activeButtons > 1);

        // If nothing is visible yet something is active, the first active one is shown. For
        // example, flags off, on, on, off, off with no button shown give Set(1), the Update
        // button.
        if(!atLeast && activeButtons > 0)
        {
            i = 0;
            foreach (bool b in actives)
            {
                if(b)
                {
                    Set(i, false);
                    break;
                }
                i++;
            }
        }
    }
}
