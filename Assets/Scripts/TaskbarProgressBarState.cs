/// <summary>
/// Two enums: the taskbar progress states, and the small and big window icon kinds.
/// </summary>
public enum TaskbarProgressBarState {
	NoProgress,
	Indeterminate,
	Normal,
	Error,
	Paused
}

public enum WindowIconKind {
	Small,
	Big
}
