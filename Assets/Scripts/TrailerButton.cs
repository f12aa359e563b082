/*
 * Shows a trailer button only when the UpdaterManager's online data has a trailer ID, fits the
 * frame to the trailer picture's shape, and opens a YouTube watch URL on click. Reload and
 * UpdateTranslations both rerun Start, so every refresh re-resolves the manager and re-applies
 * picture and label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrailerButton : MonoBehaviour {
	public UpdaterManager updaterManager;
	public TMP_Text text;
	public Image trailerFrame;
	private AspectRatioFitter aspectRatioFitter;

	public void Reload() {
		this.gameObject.SetActive(true);
		Start();
	}

	public void UpdateTranslations() {
		Start();
	}

	void Start() {
		aspectRatioFitter = trailerFrame.GetComponent<AspectRatioFitter>();

		// A parent UpdaterManager, when one exists, replaces the inspector-assigned field;
		// otherwise the assigned one is kept.
		UpdaterManager updaterManager = gameObject.GetComponentInParent<UpdaterManager>();
		if (updaterManager != null) this.updaterManager = updaterManager;
		if (this.updaterManager == null) {
			Debug.LogWarning("TrailerButton doesn't have any UpdaterManager reference", this);
			gameObject.SetActive(false);
		} else if(this.updaterManager.onlineData == null || this.updaterManager.onlineData.trailerID == "") {
			gameObject.SetActive(false);
			return;
		} else {
			gameObject.SetActive(true);
			trailerFrame.sprite = this.updaterManager.onlineData.trailerPic;
			// For a 1280x720 picture this gives 1.777…; the float cast keeps integer division from
			// yielding 1.
			aspectRatioFitter.aspectRatio = (float)this.updaterManager.onlineData.trailerPic.texture.width / this.updaterManager.onlineData.trailerPic.texture.height;
		}

		if (text)
			text.text = Localization.getGeneric("trailer");
	}

	public string GetCurrentLink() {
		return "http://www.youtube.com/watch?v=" + updaterManager.onlineData.trailerID + "&list=" + updaterManager.onlineData.trailerListID;
	}

	public void OnClick() {
		Link(GetCurrentLink());
	}

	private void Link(string link) {
		Debug.Log("TrailerButton clicked: " + updaterManager.game + ": " + link);
		if (!string.IsNullOrEmpty(link.Trim()))
			Application.OpenURL(link.Trim());
	}

}
