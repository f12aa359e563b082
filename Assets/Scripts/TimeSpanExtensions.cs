using System;

public static class TimeSpanExtensions
{
    /// <summary>
    /// Returns a TimeSpan value formatted to HH:MM:SS
    /// </summary>
    /// <param name="time">The input TimeSpan object</param>
    /// <param name="monospace">Use mspace tags to make all characters the same width</param>
    /// <returns>Time formatted to HH:MM:SS format</returns>
    public static string ToHMSString(this TimeSpan time, bool monospace = false) {
			string mspaceA = monospace ? "<ms>" : "";
			string mspaceB = monospace ? "</ms>" : "";
			// Under an hour the hours field is dropped, and minutes are truncated: 75.5 seconds
			// gives "01:15".
			if(time.TotalMinutes < 60)
				return mspaceA+((int)time.TotalMinutes).ToString("00")+mspaceB+":"+mspaceA+time.Seconds.ToString("00")+mspaceB;
			// Days are not split off: 26h 5m 3s gives "26:05:03".
			return mspaceA+((int)time.TotalHours).ToString("00")+mspaceB+":"+mspaceA+time.Minutes.ToString("00")+mspaceB+":"+mspaceA+time.Seconds.ToString("00")+mspaceB;
    }
}
