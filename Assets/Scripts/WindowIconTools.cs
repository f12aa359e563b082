/*
 * Window-icon and taskbar-progress calls that ignore every argument and always return false, so
 * callers always get false back.
 */
using UnityEngine;

public class WindowIconTools {

	public static bool SetIcon(Texture2D tex, WindowIconKind kind) {
		return false;
	}

	public static bool SetOverlayIcon(Texture2D tex, string description = "") {
		return false;
	}

	public static bool SetProgress(TaskbarProgressBarState state, ulong completed, ulong total) {
		return false;
	}
	public static bool SetProgressState(TaskbarProgressBarState state) {
		return false;
	}

	public static bool SetProgressValue(ulong completed, ulong total) {
		return false;
	}
}
