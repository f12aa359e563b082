/*
 * Shows a modal text prompt, usually for a password, and hands the entered text to a check
 * callback or signals a cancel. Show stores the callbacks and opens the popup. Each frame Update
 * keeps focus on the input field and maps Enter to Check and Escape to Cancel. Within this class
 * only Show sets errored, and Check clears it just before the callback runs, so the popup stays
 * open only if the callback calls Show again with error set. Opening and closing change the
 * object's active state before PopupsManager is told, because the manager reads that state to
 * decide on the background.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems.EventSystem;

public class PasswordPopup : MonoBehaviour
{
    //references
    public TMP_Text prompt;
    public TMP_Text checkText;
    public TMP_InputField inputField;
    public Button okButton;
    public TMP_Text okText;

    //variables
    private bool withConfirm = true;
    private bool allowBlank;

    private UnityAction<string> check;
    private UnityAction cancel;

    //function
    public void Show(UpdaterManager calledFrom, bool error = false)
    {
        // This overload always asks for confirmation on cancel and routes both the entered text
        // and the cancel to the UpdaterManager.
        Show(s => calledFrom.PassCheck(s), () => calledFrom.CancelPassword(), "", true, error);
    }

    public void Show(UnityAction<string> check, UnityAction cancel, string defaultText = "", bool withConfirm = false, bool error = false, bool allowBlank = false)
    {
        gameObject.SetActive(true);
        PopupsManager.OnPopupOpened();
        this.withConfirm = withConfirm;
        this.allowBlank = allowBlank;

        this.check = check;
        this.cancel = cancel;
        UpdateTranslations();

        inputField.text = defaultText;

        // An error from the previous attempt is shown under the field and recorded in errored,
        // which Check reads after its callback.
        checkText.text = error ? Localization.getPopup("passwordErr") : "";
        this.errored = error;
    }

    private void Update()
    {
        //Checks if the inputfield is selected
        if (EventSystem.current.currentSelectedGameObject != inputField.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(inputField.gameObject);
        }
        
        //Enter or Numpad Enter
        if (Keyboard.current[Key.Enter].wasPressedThisFrame || Keyboard.current[Key.NumpadEnter].wasPressedThisFrame)
        {
            // Same rule as RefreshOk: blank input is submitted only when allowBlank is set.
            if (allowBlank || inputField.text != "")
            {
                Check();
            }
        }

        //Escape
        if (Keyboard.current[Key.Escape].wasPressedThisFrame)
        {
            Cancel();
        }
    }

    public void UpdateTranslations()
    {
        prompt.text = Localization.getPopup("passwordAsk");
        okText.text = Localization.getPopup("passwordCheck");
    }

    public void RefreshOk(string input)
    {
        okButton.interactable = allowBlank || input != "";
    }
    
    private bool errored;

    public void Check()
    {
        //deselect before making sure the functions do what needs to do (like selecting another inputfield)
        EventSystem.current.SetSelectedGameObject(null);

        errored = false;

        check?.Invoke(inputField.text);

        // Callbacks are cleared only on success; after a failed check they stay set, so the next
        // Enter retries with the same callback.
        if (!this.errored)
        {
            gameObject.SetActive(false);
            PopupsManager.OnPopupClosed();
            check = null;
            cancel = null;
        }
    }

    public void Cancel()
    {
        if (!withConfirm)
        {
            CancelConfirmed();
            return;
        }

        // CancelConfirmed is handed to the dialog instead of being called here, so the popup and
        // its callbacks stay as they are until the dialog invokes it.
        PopupsManager.Dialog.Show(DialogPopup.Type.CancelInstall, CancelConfirmed);
    }

    public void CancelConfirmed()
    {
        // cancel is invoked before the fields are cleared, since it is read from the field.
        cancel?.Invoke();
        check = null;
        cancel = null;
        gameObject.SetActive(false);
        PopupsManager.OnPopupClosed();
    }
}
