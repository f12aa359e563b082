using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMPLinkManager : MonoBehaviour, IPointerClickHandler {
	private TextMeshProUGUI pTextMeshPro;
	private Canvas pCanvas;
	private Camera pCamera;
	private int pCurrentLink = -1;

	public bool isLinkHighlighted {
		get { return pCurrentLink != -1; }
	}

	protected virtual void Awake() {

		this.pTextMeshPro = base.GetComponent<TextMeshProUGUI>();

		this.pCanvas = base.GetComponentInParent<Canvas>();
		// Overlay canvases need a null camera for TMP_TextUtilities screen-point tests; other
		// render modes use the canvas world camera.
		if (pCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
			this.pCamera = null;
		else
			this.pCamera = pCanvas.worldCamera;

	}

	void LateUpdate() {
		// Text with no link tags skips hit-testing every frame.
		if (!this.pTextMeshPro.text.Contains("<link=")) return;
		// The index is -1 when the pointer is outside the rect or over no link.
		int linkIndex = (TMP_TextUtilities.IsIntersectingRectTransform(this.pTextMeshPro.rectTransform, Mouse.current.position.ReadValue(), this.pCamera)) ? TMP_TextUtilities.FindIntersectingLink(this.pTextMeshPro, Mouse.current.position.ReadValue(), this.pCamera) : -1;
		// Clear previous link selection if one existed.
		if ((pCurrentLink != -1 && linkIndex != pCurrentLink)) {
			pCurrentLink = -1;
		}

		// Handle new Link selection.
		if (linkIndex != -1 && linkIndex != pCurrentLink) {
			pCurrentLink = linkIndex;
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		int linkIndex = TMP_TextUtilities.FindIntersectingLink(this.pTextMeshPro, Mouse.current.position.ReadValue(), this.pCamera);
		if (linkIndex != -1) { // was a link clicked?
			TMP_LinkInfo linkInfo = this.pTextMeshPro.textInfo.linkInfo[linkIndex];
			// Link IDs that LinkClicked does not handle are opened as a URL.
			if (!LinkClicked(linkInfo.GetLinkID())) Application.OpenURL(linkInfo.GetLinkID());
		}
	}

	public static bool LinkClicked(string linkID) {
		linkID = linkID.Trim();
		/*
		> Every mod can open a process with output
		<link=process_[command to call]>open program</link>
		<link=process_tasklist /fi ''imagename eq steam.exe'' /fo table>Check steam is running</link>
		> Command must be executable
		*/
		if (linkID.StartsWith("process_")) {
			// Substring(8) drops "process_". Doubled single quotes become double quotes, so
			// ''steam.exe'' becomes "steam.exe".
			var commandFull = linkID.Substring(8).Replace("''", "\"");
			// The first space splits program from arguments. With no space, the arguments are
			// empty.
			var commandParts = commandFull.Split(new char[] { ' ' }, 2);
			System.Diagnostics.Process.Start(commandParts[0], commandParts.Length > 1 ? commandParts[1] : "");
			return true;

		/*
		> Open latest changelog of a game
		<link=changelog_[Game enum]>Open Latest Changelog</link>
		*/
		} else if (linkID.StartsWith("changelog_")) {
			// Substring(10) drops "changelog_". An unknown game name returns false, so the ID is
			// opened as a URL.
			if (Enum.TryParse(linkID.Substring(10).Replace("''", "\""), out Game game)) {
				Application.OpenURL(SideButton.GetCurrentLink(game, SideButton.TypeButton.Changelog, null));
				return true;
			}
		/*
		> Open popups
		<link="state[number]_popup">Launch State Popup</link>
		<link="klState[ProgramState enum]_popup">Launch KLState Popup</link>
		*/
		} else if (linkID.StartsWith("state") || linkID.StartsWith("klState")) {
			if (linkID.EndsWith("_popup")) {
				PopupsManager.Dialog.Show(DialogPopup.Type.Info, linkID);
				return true;
			}
		}
		return false;
	}
}
