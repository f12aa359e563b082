/*
 * Captures Unity log messages into a static history while a Logger exists, registering in Awake
 * and unregistering in OnDestroy. The history can be copied to the clipboard as rich text with
 * color tags. It can also be saved to the desktop as an HTML page whose header carries the
 * launcher version and the operating system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class Logger : MonoBehaviour
{
    [Serializable]
    public class LogItem
    {
        public string logString = "";
        public string stackTrace = "";
        public LogType logType = LogType.Log;

        public LogItem(string _logString, string _stackTrace, LogType _logType)
        {
            logString = _logString;
            stackTrace = _stackTrace;
            logType = _logType;
        }

        public override string ToString()
        {
            string color = "";
            switch (logType)
            {
                case LogType.Assert:
                case LogType.Error:
                case LogType.Exception:
                    color = "red";
                    break;
                case LogType.Warning:
                    color = "orange";
                    break;
                default:
                    color = "";
                    break;
            }
            // Errors, asserts and exceptions are red, warnings orange and everything else
            // uncolored. A warning a with stack trace s gives <color=orange>a\ns</color>.
            return (color != "" ? "<color=" + color + ">" : "") + logString.Trim('\n') + "\n" + stackTrace.Trim('\n') + (color != "" ? "</color>" : "").Trim('\n');
        }

        public string ToStringHTML()
        {
            string color = "";
            switch (logType)
            {
                case LogType.Assert:
                case LogType.Error:
                case LogType.Exception:
                    color = "red";
                    break;
                case LogType.Warning:
                    color = "orange";
                    break;
                default:
                    color = "";
                    break;
            }
            // Trims the outer newlines, then turns each inner newline into a br tag, so one entry
            // becomes one colored paragraph.
            return (( color != "" ? "<p style=\"color:" + color + "\">" : "<p>" ) + HTMLColors(logString.Trim('\n')) + "\n" + HTMLColors(stackTrace.Trim('\n')) + ( color != "" ? "</p>" : "</p>" )).Trim('\n').Replace("\n","<br />\n");
        }

        public string HTMLColors(string input)
        {
            string output = input;
            // The pattern is non-greedy and runs without Singleline, so each color tag pair on a
            // single line becomes its own span. Tags that span lines stay unchanged.
            Regex matcher = new Regex(@"(?i)<color\s*=\s*(.+?)\s*>(.+?)<\/color>");
            foreach (Match match in matcher.Matches(input))
            {
                // For example, <color=red>x</color> becomes a span with style color:red around x.
                // Replace also rewrites any identical copies elsewhere in the text.
                output = output.Replace(match.Value, match.Result(@"<span style = ""color:$1"">$2</span>"));
            }
            return output;
        }

        public static string ListToString(List<LogItem> input)
        {
            List<string> output = new List<string>();
            foreach (LogItem logItem in input)
            {
                output.Add(logItem.ToString());
            }
            // Entries are separated by a blank line.
            return string.Join("\n\n", output.ToArray()).Trim('\n');
        }

        public static string ListToStringHTML(List<LogItem> input)
        {
            // Filling {ver} reads RentavexVersionManager.instance, so saving needs that manager to
            // exist.
            string headHTML = @"<html>
	<head>
		<meta charset=""utf-8"">
		<meta name=""viewport"" content=""width=device-width, initial-scale=1"">
		<title>Rentavex Launcher Player Log</title>
		<style>p {word-wrap: break-word;}</style>
	</head>
	<body style=""font-family:sans-serif"">
		<p><div style=""font-size:200%""><b>RENTAVEX LAUNCHER - PLAYER LOG</b></div>
		<div style=""font-size:150%"">Version {ver}</div>
		<div style=""font-size:150%"">{OS}</div></p>
		<p><div style=""font-size:120%"">If you are here, probably you had an error in the launcher. Please submit this report to the developers.<br />
		Contact them on their <a href=""https://discord.gg/example"">Discord</a>, in the <b>#rentavex</b> channel.</div></p>
		".Replace("{ver}", RentavexVersionManager.instance.currentVersion.niceNumber(false)).Replace("{OS}", SystemInfo.operatingSystem);
            string footHTML = @"
	</body>
</html>";
            List<string> output = new List<string>();
            foreach (LogItem logItem in input)
            {
                output.Add(logItem.ToStringHTML());
            }
            // Every newline is followed by two tabs to match the indentation of the page body.
            return headHTML + string.Join("\n", output.ToArray()).Trim('\n').Replace("\n", "\n\t\t") + footHTML;
        }
    }

    /// <summary>
    /// Shared by all instances; it grows until ClearLog is called.
    /// </summary>
    public static List<LogItem> logHistory = new List<LogItem>();
    public static string logFileFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
    public static string logFileName = "RentavexLog.html";
    /// <summary>
    /// The desktop folder plus the file name. SaveLog overwrites this file each time and lets IO
    /// exceptions propagate.
    /// </summary>
    public static string logFilePath { get { return logFileFolder + "/" + logFileName; } }

    public static Logger instance;

    private void Awake()
    {
        // AddLog is static, so only this subscription ties the capture to this object's lifetime.
        Application.logMessageReceived += AddLog;
        instance = this;
    }

    private void OnDestroy()
    {
        Application.logMessageReceived -= AddLog;
        instance = null;
    }

    public static void AddLog(string logString, string stackTrace, LogType logType)
    {
        logHistory.Add(new LogItem(logString, stackTrace, logType));
    }

    public static void CopyLog()
    {
        // The clipboard gets the rich-text form, color tags included.
        GUIUtility.systemCopyBuffer = GetCurrentLog();
    }

    public static void SaveLog()
    {
        File.WriteAllText(logFilePath, LogItem.ListToStringHTML(logHistory));
    }

    public static void ClearLog()
    {
        logHistory.Clear();
    }

    public static string GetCurrentLog()
    {
        return LogItem.ListToString(logHistory);
    }
}
