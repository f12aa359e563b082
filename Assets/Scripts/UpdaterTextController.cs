/*
 * Shows the linked updater manager's state as localized rich text in the TMP_Text on the same
 * object. Start subscribes to the manager's state and download-data events and then draws once.
 * UpdateText picks a message for the current state and adds version numbers, sizes or the progress
 * line built by DownloadData, then a help-link sprite when a popup row exists for that state. The
 * properties read the manager again on every access, so each redraw shows live values.
 */
using System;
using System.Linq;
using TMPro;
using Translations;
using UnityEngine;

public static class Round {
	/// <summary>
	/// Round a number to decimals
	/// </summary>
	public static float RoundToDecimals(float number, int decimals) {
		// Scales by 10^decimals, rounds, then scales back. For example, 12.345 with one decimal
		// becomes 123.45, rounds to 123, and returns 12.3.
		return Mathf.Round(number * Mathf.Pow(10,decimals))/Mathf.Pow(10,decimals);
 	}
}

public class UpdaterTextController : MonoBehaviour {
	public UpdaterManager linkedManager;

	public Version currentVersion {get{ return linkedManager.currentVersion; }}
	/// <summary>
	/// Falls back to Version.Unavailable when there is no online data or no version number.
	/// </summary>
	public Version onlineVersion {get{ return linkedManager.onlineData != null && linkedManager.onlineData.curVerNum != null ? linkedManager.onlineData.curVerNum : Version.Unavailable; }}
	float downloadPercentage {get { return linkedManager.downloadPercentage; }}

	const int decimals = 1;
	float roundedPercentage {get{ return Round.RoundToDecimals(downloadPercentage, decimals); }}
	long downloadBytes {get{ return linkedManager.downloadBytes; }}
	/// <summary>
	/// Bytes to megabytes by dividing by 1024 twice. For example, 5,242,880 bytes gives 5.0.
	/// </summary>
	float downloadMBytes {get{ return Round.RoundToDecimals((downloadBytes / 1024f) / 1024f, decimals); }}
	/// <summary>
	/// Uses the selected patch's size in patch mode and the full download size otherwise. Both read
	/// onlineData without a null check, so it must be loaded.
	/// </summary>
	long totalBytes {get{ return linkedManager.patchMode ? linkedManager.onlineData.patches[linkedManager.patchId].downloadSize : linkedManager.onlineData.downloadSize; }}
	float totalMBytes {get{ return Round.RoundToDecimals((totalBytes / 1024f) / 1024f, decimals); }}
	string errorCode {get{ return linkedManager.errorCode;}}
	TimeSpan timeRemaining {get{ return linkedManager.timeRemaining; }}
	bool patchMode {get{ return linkedManager.patchMode; }}

	private TMP_Text thisText;

	void Start () {
		thisText = GetComponent<TMP_Text>();
		// UpdateText writes to thisText, so without a text component the script disables itself
		// and subscribes to nothing.
		if(thisText == null) { enabled = false; return; }

		if(linkedManager != null) {
			linkedManager.updateStateCallback.AddListener((UpdaterManager.State s) => {
				UpdateText();
			});
			linkedManager.updateDownloadDataCallback.AddListener(() => {
				// Progress events are skipped while canClose is No. State-change events above
				// always redraw.
				if(linkedManager.canClose != UpdaterManager.YesNo.No)
					UpdateText();
			});
		}

		// Draws once so the text is correct before any event fires.
		UpdateText();
	}

	public void UpdateTranslations() { UpdateText(); }


	private void UpdateText() {
		if(linkedManager == null) {
			// Only one name or none in the Game enum picks the no-game message. Both branches then
			// add the contact line.
			if(Enum.GetNames(typeof(Game)).Length <= 1) {
				// Only the Launcher as a game? That's probably a mod developer who messed up their config files
				thisText.text = Localization.getGeneric("noGameConnectedError");
			} else {
				// The manager script is not linked for some reason.
				thisText.text = Localization.getGeneric("managerInterruptedUnknownError");
			}
			thisText.text += "\n" + Localization.getGeneric("fatalErrorContactDev");
			return;
		}

		// Passing false makes niceNumber add " [ build n ]" whenever the build number is not zero.
		bool isPublic = false;
		switch(linkedManager.state) {
			case UpdaterManager.State.NoConnexion:
				thisText.text = Localization.getUpdaterManager("noConnexion");
				break;
			case UpdaterManager.State.Connecting:
				thisText.text = Localization.getUpdaterManager("connecting");
				break;
			case UpdaterManager.State.Unavailable:
				// Adds "All" to the key, giving "unavailableAll", when no platform is available.
				thisText.text = Localization.getUpdaterManager("unavailable"+(!linkedManager.onlineData.anyPlatformAvailable ? "All" : ""));
				break;
			case UpdaterManager.State.UnavPerms:
				thisText.text = Localization.getUpdaterManager("unavPerms");
				break;
			case UpdaterManager.State.Uninstalled:
				// The size part is left out when the total rounds to 0 MB.
				thisText.text = Localization.getUpdaterManager("uninstalled") + " (" + onlineVersion.niceNumber(isPublic) + ")" + (totalMBytes > 0 ? " ("+string.Format("{0:0.0}",totalMBytes)+" MB)" : "");
				break;
			case UpdaterManager.State.Updated:
				thisText.text = Localization.getUpdaterManager("updated") + " " + currentVersion.niceNumber(isPublic);
				break;
			case UpdaterManager.State.Obsolete:
				thisText.text = Localization.getUpdaterManager("obsolete")
												+ "\n" + Localization.getUpdaterManager("obsoleteCurLat").Replace("{cur}", currentVersion.niceNumber(isPublic)).Replace("{lat}", onlineVersion.niceNumber(isPublic))
												+ (patchMode ? " (" + Localization.getUpdaterManager("obsoletePatchAv") + ")" : "")
												+ (totalMBytes > 0 ? " ("+string.Format("{0:0.0}",totalMBytes)+" MB)" : "");
				break;
			case UpdaterManager.State.Downloading:
				thisText.text = Localization.getUpdaterManager("downloading") + " " + onlineVersion.niceNumber(isPublic)
												+ (patchMode ? " (" + Localization.getUpdaterManager("obsoletePatch") + ")" : "")
												+ ": " + DownloadData();
				break;
			case UpdaterManager.State.Installing:
				thisText.text = Localization.getUpdaterManager("installing").Replace("{lat}", onlineVersion.niceNumber(isPublic) + (patchMode ? " - " + Localization.getUpdaterManager("obsoletePatch") : ""))
												+ "\n" + DownloadData();
				break;
			case UpdaterManager.State.Downloaded:
				thisText.text = Localization.getUpdaterManager("installed") + " (" + onlineVersion.niceNumber(isPublic) + (patchMode ? " - " + Localization.getUpdaterManager("obsoletePatch") : "") + ")";
				break;
			case UpdaterManager.State.Newer:
				thisText.text = Localization.getUpdaterManager("newer").Replace("{cur}", currentVersion.niceNumber(isPublic)).Replace("{lat}", onlineVersion.niceNumber(isPublic));
				break;
			case UpdaterManager.State.Error:
				thisText.text = Localization.getUpdaterManager("error") + (!string.IsNullOrEmpty(errorCode) ? ": " + errorCode : "");
				break;
			case UpdaterManager.State.KLUnsupported:
				thisText.text = Localization.getRentavexUpdater("updateRentavex");
				break;
			case UpdaterManager.State.MaintenanceMode:
				thisText.text = Localization.getRentavexUpdater("maintenanceMode");
				break;
			default:
				thisText.text = Localization.getUpdaterManager("error")+": Unknown Launcher state";
				break;
		}
		// The popup row id is built from the state name. For example, Error looks for
		// "stateError_popup", and a match adds a question-mark link with that id.
		if(Translations.Popups.Instance.rowIDs.Contains("state"+linkedManager.state.ToString()+"_popup"))
			thisText.text += "  <size=250%><link=state"+linkedManager.state.ToString()+"_popup><sprite=\"QuestionMark\" index=0></link></size>";
	}
	public string DownloadData() {
		int mspaceValue = 10;
		// Percentage is zero-padded, so 7.4 shows as "07". Sizes split digits into monospaced
		// runs, so 12.3 becomes "<ms>12</ms>.<ms>3</ms>". Time is left out when it is zero. Every
		// <ms> pair, including those from ToHMSString(true), is then replaced with mspace tags of
		// width mspaceValue.
		return ("<ms>" + string.Format("{0:00}",downloadPercentage) + "</ms>%"
				+ (downloadMBytes > 0 ? ", "+string.Format("<ms>{0:0</ms>.<ms>0}</ms> MB",downloadMBytes) : "")
				+ (downloadMBytes > 0 && totalMBytes > 0 ? " / "+string.Format("<ms>{0:0</ms>.<ms>0}</ms> MB",totalMBytes) : "")
				+ (timeRemaining != new TimeSpan() ? " (" + timeRemaining.ToHMSString(true) + ")" : "")
				).Replace("<ms>","<mspace="+mspaceValue+">").Replace("</ms>","</mspace>");
	}

}
