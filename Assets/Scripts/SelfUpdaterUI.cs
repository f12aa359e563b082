/*
 * Popup that mirrors the state of RentavexVersionManager in a status line, a progress bar, a
 * loading icon and a set of buttons, and forwards button clicks back to the manager. Start
 * subscribes to the manager's state and download callbacks, and these rebuild the view through
 * OnStateChange only while the popup is visible. Show and UpdateTranslations rebuild the view when
 * the popup opens. Update handles Escape and the delayed refresh button each frame. Closing
 * depends on the manager's canClose flag, which OnStateChange mirrors onto the close button, and
 * Cancel checks that button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SelfUpdaterUI : MonoBehaviour
{
    [System.Serializable]
    public class Buttons
    {
        [System.Serializable]
        public class OptionButton
        {
            public Button button;
            public TMP_Text text;

            public bool active { get => button.gameObject.activeSelf; set => button.gameObject.SetActive(value); }
            public string Text { get => text.text; set => text.text = value; }
        }

        public OptionButton update;
        public OptionButton repair;
        public OptionButton refresh;
        public OptionButton cancel;
        public OptionButton install;
    }

    public TMP_Text title;
    public TMP_Text statusText;
    public Image progressBar;
    public Button closeButton;
    public Image loadIcon;
    public Buttons buttons;

    /// <summary>
    /// Maps 0 to 100 onto the bar's 0 to 1 fill; e.g. 45 sets fillAmount to 0.45, and reading it
    /// back gives 45.
    /// </summary>
    public float downloadPercentage { get => progressBar.fillAmount * 100; set => progressBar.fillAmount = value / 100; }

    public RentavexVersionManager manager { get => RentavexVersionManager.instance != null ? RentavexVersionManager.instance : null; }

    /// <summary>
    /// Reads and writes the manager's own state, so setting it here changes the manager, not a
    /// local copy.
    /// </summary>
    public RentavexVersionManager.State state
    {
        get => manager.state;
        set => manager.state = value;
    }

    public bool isActive
    {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }

    private void Start()
    {
        // Both callbacks are ignored while the popup is hidden, because Show rebuilds the view
        // through UpdateTranslations when it opens.
        manager.updateStateCallback.AddListener(s => { if (isActive) OnStateChange(); });
        manager.updateDownloadDataCallback.AddListener(() => { if (isActive) OnStateChange(); });
    }

    public void Show()
    {
        gameObject.SetActive(true);
        PopupsManager.OnPopupOpened();
        UpdateTranslations();
    }

    public float refreshCountdown = 5;

    private void Update()
    {
        // Escape closes only when the manager allows it, the same condition that shows the close
        // button.
        if (Keyboard.current[Key.Escape].wasPressedThisFrame && manager.canClose)
        {
            Cancel();
        }

        // In Updated state the refresh button appears after a delay: the countdown starts at 5 and
        // loses each frame's deltaTime, and it must drop below 0, so at 60 fps it takes just over
        // 300 frames. Leaving Updated hides the button and resets the countdown to 5.
        if (state == RentavexVersionManager.State.Updated)
        {
            if (!buttons.refresh.active)
            {
                if (refreshCountdown < 0)
                {
                    buttons.refresh.active = true;
                    refreshCountdown = 5;
                }
                else
                {
                    buttons.refresh.active = false;
                    refreshCountdown -= Time.deltaTime;
                }
            }
        }
        else
        {
            if (buttons.refresh.active)
            {
                buttons.refresh.active = false;
                refreshCountdown = 5;
            }
        }

        loadIcon.gameObject.SetActive(state == RentavexVersionManager.State.Connecting);
    }

    public void OnStateChange()
    {
        closeButton.gameObject.SetActive(manager.canClose);

        // sameBuild is true when there is no online data or when IsSameVersionDifferentBuild
        // returns false; it is passed to niceNumber for both the current and the latest version
        // strings.
        bool sameBuild = manager.onlineData == null || !manager.currentVersion.IsSameVersionDifferentBuild(manager.onlineData.curVerNum);

        // downloadSize is divided by 1024 twice and labelled MB, e.g. 1,572,864 gives 1.5 and is
        // shown as "(1.5 MB)"; missing data gives 0, and then no size is added.
        float downloadSize = manager.onlineData == null ? 0 : (Round.RoundToDecimals(manager.onlineData.downloadSize / 1024f / 1024f, 2));

        switch (state)
        {
            case RentavexVersionManager.State.NoConnexion:
                statusText.text = Localization.getUpdaterManager("noConnexion");
                break;

            case RentavexVersionManager.State.Connecting:
                statusText.text = Localization.getUpdaterManager("connecting");
                break;

            case RentavexVersionManager.State.Updated:
                statusText.text = Localization.getRentavexUpdater("rentavexUpdated").Replace("{cur}", manager.currentVersion.niceNumber(sameBuild));
                break;

            case RentavexVersionManager.State.Obsolete:
            case RentavexVersionManager.State.Unsupported:
                // The first key is built from the state name, e.g. "rentavexObsolete" or
                // "rentavexUnsupported". This branch reads onlineData.curVerNum, so it needs
                // online data.
                statusText.text = Localization.getRentavexUpdater("rentavex" + state.ToString()) + "\n" + Localization.getUpdaterManager("obsoleteCurLat").Replace("{cur}", manager.currentVersion.niceNumber(sameBuild)).Replace("{lat}", manager.onlineData.curVerNum.niceNumber(sameBuild)) + (downloadSize > 0 ? " (" + string.Format("{0:0.0}", downloadSize) + " MB)" : "");
                break;

            case RentavexVersionManager.State.Error:
                statusText.text = Localization.getUpdaterManager("error") + (string.IsNullOrEmpty(manager.errorCode) ? "" : ": " + manager.errorCode);
                break;

            case RentavexVersionManager.State.MaintenanceMode:
                statusText.text = Localization.getRentavexUpdater("maintenanceMode");
                break;

            // Any other state closes the popup, but Cancel does this only if canClose has just
            // made the close button visible.
            default:
                this.Cancel();
                break;
        }

        // Because && stops early, the URL is read only when the state test passes. Update shows
        // for Obsolete or Unsupported, repair shows for Updated, and cancel and install are always
        // hidden here.
        buttons.update.active = (state == RentavexVersionManager.State.Obsolete || state == RentavexVersionManager.State.Unsupported) && !string.IsNullOrEmpty(manager.onlineData.URL);
        buttons.repair.active = state == RentavexVersionManager.State.Updated && !string.IsNullOrEmpty(manager.onlineData.URL);
        buttons.cancel.active = false;
        buttons.install.active = false;
    }

    public void UpdateTranslations()
    {
        this.title.text = Localization.getRentavexUpdater("rentavexSelfUpdater").ToUpper();
        // Cleared so that the OnStateChange call at the end can write the text for the current
        // state; a state that falls to the default branch leaves it empty.
        this.statusText.text = "";
        this.buttons.refresh.Text = Localization.getUpdaterManager("refresh").FirstToUpper();
        this.buttons.update.Text = Localization.getUpdaterManager("update").ToUpper();
        this.buttons.repair.Text = Localization.getUpdaterManager("repair").FirstToUpper();
        this.buttons.install.Text = Localization.getUpdaterManager("install").ToUpper();
        this.buttons.cancel.Text = Localization.getGeneric("cancel").FirstToUpper();
        OnStateChange();
    }

    public void Cancel()
    {
        // A hidden close button means the manager did not allow closing, so the call is ignored;
        // this check covers the button, Escape and the default branch of OnStateChange.
        if (!closeButton.gameObject.activeSelf)
        {
            return;
        }

        gameObject.SetActive(false);
        PopupsManager.OnPopupClosed();
    }

    public void Refresh()
    {
        manager.Refresh();
    }

    public void StartUpdate()
    {
        manager.StartDownload();
    }

    /// <summary>
    /// Only logs a warning, and OnStateChange keeps the install button hidden.
    /// </summary>
    public void Install()
    {
        Debug.LogWarning("Installing not available on current platform. Shouldn't have triggered.");
    }
}
