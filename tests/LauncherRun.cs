using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The launcher started as a user starts it, in a folder of its own, against a data server on a copy of
// the sample data; the console's commands drive it and its screen, log and printed lines are read back.
public sealed class LauncherRun : IDisposable
{
    static readonly string sample = Path.Combine(AppContext.BaseDirectory, "sample");

    /// <summary>
    /// Every run gets a folder of its own, so runs never share data, prefs or installed games.
    /// </summary>
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "rentavex-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();
    public readonly List<string> Log = new List<string>();
    public DataServer Server;
    /// <summary>
    /// Taken at construction so Dispose can give the console its output back after Start redirects
    /// it.
    /// </summary>
    readonly TextWriter stdout = Console.Out;

    public string Data { get { return Path.Combine(Folder, "data"); } }
    public string Home { get { return Path.Combine(Folder, "home"); } }
    public string LauncherFolder { get { return Path.Combine(Folder, "launcher"); } }
    public string App(string path = "") { return Path.Combine(LauncherFolder, "app", path); }
    /// <summary>
    /// The paths mirror the URLs the launcher asks the data server for.
    /// </summary>
    public string ConfigSheet { get { return Path.Combine(Data, "spreadsheets/d/1PDiX895Idt282C-8Dn3JJiCwmYD3A217e9n8nFb6bfs/export"); } }
    public string IssuesSheet { get { return Path.Combine(Data, "spreadsheets/d/11WQZhKD5OvarQxiNsyiDAobcezlbxo96RxyaTBYQW4A/export"); } }
    public string ModeSheet { get { return Path.Combine(Data, "spreadsheets/d/export"); } }

    public LauncherRun()
    {
        // A fresh copy of the sample for every run keeps SetConfig edits from reaching other runs.
        // Copying without overwrite works because the folder is new.
        foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Data, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Directory.CreateDirectory(Path.Combine(Home, "Desktop"));
        Directory.CreateDirectory(LauncherFolder);
        Server = new DataServer(Data);
        Server.Start();
    }

    // Changes one cell of the config sheet (every platform's row when the row has them).
    public void SetConfig(string row, string column, string value)
    {
        var lines = File.ReadAllLines(ConfigSheet).ToList();
        // The column must be in the header row and every matching row must be that long. Otherwise
        // the index is -1 or out of range and this throws.
        int col = lines[0].Split(',').ToList().IndexOf(column);
        for (int i = 0; i < lines.Count; i++)
        {
            // Split on plain commas, so a value must not contain a comma.
            var cells = lines[i].Split(',');
            // "URL" matches the row "URL" and platform rows such as "URL.x".
            if (cells[0] == row || cells[0].StartsWith(row + "."))
            {
                cells[col] = value;
                lines[i] = string.Join(",", cells);
            }
        }
        File.WriteAllText(ConfigSheet, string.Join("\n", lines));
    }

    // Starts the launcher as the start does, with the player's state of a fresh process.
    public LauncherRun Start()
    {
        // Reset first, so a Restart sees the statics of a new process and not the previous run's.
        ResetStatics();
        Environment.SetEnvironmentVariable("HOME", Home);
        Environment.SetEnvironmentVariable("RENTAVEX_SHEETS_URL", Server.Url);
        global::Logger.logFileFolder = Path.Combine(Home, "Desktop");
        Console.SetOut(Output);
        PlayerConsole.output = Output;
        PlayerPrefs.path = Path.Combine(Home, "prefs");
        Application.dataPath = Path.Combine(LauncherFolder, "Rentavex_Data");
        // Locked because log messages can arrive off the frame's thread. Restart clears events
        // before Start, so the handler is never added twice.
        Application.logMessageReceived += (text, stack, type) => { lock (Log) Log.Add(type + ": " + text + (type == LogType.Exception ? "\n" + stack : "")); };
        LauncherScene.Build();
        PlayerLoop.RunFrame();
        return this;
    }

    // Closes the launcher and starts it again on the same folders, PlayerPrefs and data.
    public LauncherRun Restart()
    {
        // Shut down and clear the events first; otherwise the old scene and its handlers would run
        // alongside the new one.
        PlayerLoop.Shutdown();
        Application.ResetEvents();
        return Start();
    }

    static Dictionary<FieldInfo, Func<object>> firstValues;

    // Every static field of the launcher's scripts and stand-ins back to its first value, as in a new process.
    static void ResetStatics()
    {
        // Captured once, on the first Start, so the recorded values are the initializers' values.
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, Func<object>>();
            foreach (Type type in typeof(LauncherScene).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                // Forces the static initializers to run now, so the value read is the first one.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        firstValues[f] = Fresh(f.GetValue(null));
            }
        }
        foreach (var first in firstValues)
            first.Key.SetValue(null, first.Value());
    }

    /// <summary>
    /// Unity objects become null because the scene is rebuilt. Events become new empty instances.
    /// Dictionaries and lists get a new copy of their first entries on every reset. Arrays and all
    /// other values come back as the same reference.
    /// </summary>
    static Func<object> Fresh(object value)
    {
        switch (value)
        {
            case UnityEngine.Object _:
                return () => null;
            case UnityEngine.Events.UnityEventBase _:
                return () => Activator.CreateInstance(value.GetType(), true);
            case System.Collections.IDictionary dictionary:
                var entries = dictionary.Keys.Cast<object>().Select(k => (k, dictionary[k])).ToArray();
                return () =>
                {
                    var copy = (System.Collections.IDictionary)Activator.CreateInstance(value.GetType());
                    foreach (var (k, v) in entries)
                        copy[k] = v;
                    return copy;
                };
            case System.Collections.IList list when !(value is Array):
                var items = list.Cast<object>().ToArray();
                return () =>
                {
                    var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in items)
                        copy.Add(item);
                    return copy;
                };
            default:
                return () => value;
        }
    }

    // Decrypt's key is blank, so getVersion reads no version: gives the one it would have read, then goes on as it does.
    public UpdaterManager Installed(string version)
    {
        // An existing game folder makes the game count as installed.
        Directory.CreateDirectory(App("IFSCL/IFSCL"));
        // Needs a started run, since the manager exists only in the built scene.
        var manager = UnityEngine.Object.FindObjectOfType<UpdaterManager>();
        manager.currentVersion = global::Version.CreateFromFullNumber(version);
        manager.SetStateWithOnlineData();
        Do("screen");
        return manager;
    }

    public string Screen { get { return PlayerConsole.Screen(); } }
    public string Printed { get { return Output.ToString(); } }

    // Runs one console command (or several separated by " ; ") in a frame, as the console does.
    public LauncherRun Do(string command)
    {
        // All parts run in the same frame's input, in order. The handler is removed afterwards so
        // it runs once.
        Action input = () => { foreach (string c in command.Split(" ; ")) PlayerConsole.Execute(c); };
        PlayerLoop.onInput += input;
        PlayerLoop.RunFrame();
        PlayerLoop.onInput -= input;
        return this;
    }

    public bool Until(Func<bool> condition, float seconds = 15f)
    {
        return PlayerLoop.RunUntil(condition, seconds);
    }

    public void WaitScreen(string text, float seconds = 15f)
    {
        // A failure shows the screen and the collected log.
        Assert.True(Until(() => Screen.Contains(text), seconds), "screen never showed \"" + text + "\":\n" + Screen + string.Join("\n", Log));
    }

    public void WaitPrinted(string text, float seconds = 15f)
    {
        Assert.True(Until(() => Printed.Contains(text), seconds), "never printed \"" + text + "\":\n" + Printed);
    }

    public void Dispose()
    {
        PlayerLoop.Shutdown();
        Application.ResetEvents();
        Console.SetOut(stdout);
        Server.Dispose();
        try
        {
            // A folder still in use is left behind instead of failing the test.
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }
}
