/*
 * Drives the launcher end to end through a LauncherRun harness to check a game's life cycle:
 * status text, the action carousel, install, password-protected archives, patches, download
 * errors, cancelling, crash recovery, uninstall, play and data refresh. Each test creates at least
 * one run, may seed files or config before Start because the launcher fetches them on start, and
 * disposes the run when done. Tests act with text commands passed to Do ("click X", "key K", "type
 * Field text"). They read the rendered Screen, Log and Printed output, polling with WaitScreen and
 * Until for asynchronous steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameLifeTests
{
    /// <summary>
    /// Looks up the live UpdaterManager in the scene on every access, so assertions read its
    /// current fields rather than a cached instance.
    /// </summary>
    static UpdaterManager Manager { get { return UnityEngine.Object.FindObjectOfType<UpdaterManager>(); } }

    /// <summary>
    /// Each entry is written as "name=content". The text before the first '=' names the entry and
    /// the text after the last '=' is its content, so "IFSCL/readme.txt=r" makes an entry holding
    /// "r". The patch test passes a null password for an archive it expects to open without asking
    /// for one.
    /// </summary>
    static void Build(string path, string password, params string[] entries)
    {
        using (var zip = new Ionic.Zip.ZipFile { Password = password })
        {
            // An entry with no '=' gets the whole string as both its name and its content.
            foreach (string entry in entries)
                zip.AddEntry(entry.Split('=')[0], entry.Split('=').Last());
            zip.Save(path);
        }
    }

    // A real program at the game's executable that runs until it is stopped.
    static void RealGame(LauncherRun run)
    {
        string source = Path.Combine(run.Folder, "game.c");
        // pause() blocks until a signal arrives, so the game stays running until StopGame kills
        // it.
        File.WriteAllText(source, "#include <unistd.h>\nint main(void) { pause(); return 0; }\n");
        // Creates the data folder next to the executable, in the same IFSCL/IFSCL layout that a
        // real install fills with readme.txt.
        Directory.CreateDirectory(run.App("IFSCL/IFSCL"));
        // Needs a C compiler named cc on PATH, and waits for it so the executable exists before
        // the test marks a version as installed.
        Process.Start("cc", "-o \"" + run.App("IFSCL/IFSCL.x86_64") + "\" \"" + source + "\"").WaitForExit();
    }

    static void StopGame(LauncherRun run)
    {
        // Matches first by process name and then by full executable path, so only this run's copy
        // is killed. MainModule can be null, which is why the comparison uses ?.
        foreach (Process process in Process.GetProcessesByName("IFSCL.x86_64"))
            if (process.MainModule?.FileName == run.App("IFSCL/IFSCL.x86_64"))
                process.Kill();
    }

    [Fact]
    public void StatusShowsTheStateOfTheInstalledVersionAgainstTheLatest()
    {
        using var run = new LauncherRun().Start();
        // With nothing installed, the launcher offers the latest version, 3.6.2, at 0.1 MB.
        run.WaitScreen("Do you wish to install it? (3.6.2) (0.1 MB)");
        // Installed takes a four-part version, while the screen shows only the first three parts.
        run.Installed("3.6.2.0");
        Assert.Contains("Installed version: 3.6.2", run.Screen);
        run.Installed("3.5.0.0");
        Assert.Contains("You're not running the latest version\n    Current: 3.5.0 → Latest: 3.6.2 (0.1 MB)", run.Screen);
        run.Installed("3.7.0.0");
        Assert.Contains("Your version (3.7.0) is newer than the latest available (3.6.2).", run.Screen);
        // Versions are compared part by part, so 0.36.2 counts as older than 3.6.2 even though 36
        // is greater than 6.
        run.Installed("0.36.2.0");
        Assert.Contains("Current: 0.36.2 → Latest: 3.6.2", run.Screen);
    }

    [Fact]
    public void TabsAndF3SwitchTheGameButNotWhileDownloading()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        // Close dismisses the install prompt; F3 then moves to the next game, which is unavailable
        // on this platform.
        run.Do("click Close").Do("key F3");
        run.WaitScreen("This game is not available for your computer at the moment");
        Assert.Equal(Game.LyokoConquerors, Manager.game);
        run.Do("key LeftShift F3");
        run.WaitScreen("(0.1 MB)");
        Assert.Contains("Description: IFSCL is a Code Lyoko fan game", run.Screen);

        // Once a download has started, neither F3 nor clicking the other tab changes the game, and
        // that tab is drawn greyed.
        run.Do("click Install").Do("key F3").Do("click LyokoConquerors");
        Assert.Contains("[LyokoConquerors] Lyoko Conquerors (greyed)", run.Screen);
        Assert.Equal(Game.IFSCL, Manager.game);
    }

    [Fact]
    public void CarouselCyclesTheActionsThatApplyFromTheDefaultOfTheState()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        // While nothing is installed, the carousel offers no Next button, so the install action is
        // the only one reachable.
        Assert.DoesNotContain("[Next]", run.Screen);
        run.Installed("3.6.2.0");
        Assert.Contains("[Uninstall]", run.Screen);
        // For an up-to-date install, Next steps from Uninstall to Repair and then wraps back to
        // Uninstall, so this state has exactly two actions.
        run.Do("click Next");
        Assert.Contains("[Repair]", run.Screen);
        Assert.DoesNotContain("[Uninstall]", run.Screen);
        run.Do("click Next");
        Assert.Contains("[Uninstall]", run.Screen);
        // Moving to an older version resets the carousel to Update, and Previous from Update lands
        // on Uninstall.
        run.Installed("3.5.0.0");
        Assert.Contains("[Update]", run.Screen);
        run.Do("click Previous");
        Assert.Contains("[Uninstall]", run.Screen);
        Assert.DoesNotContain("[Update]", run.Screen);
    }

    [Fact]
    public void InstallDownloadsAndUnpacksTheBuild()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        run.Do("click Install");
        run.WaitScreen("Downloading version 3.6.2: ");
        run.WaitScreen("Installation in progress (3.6.2)");
        Assert.True(run.Until(() => run.Log.Any(l => l.Contains("Installation finished after"))), string.Join("\n", run.Log));
        Assert.True(run.Until(() => run.Log.Any(l => l.Contains("Exit process"))));
        // The unpacked executable must carry the user-execute bit, or Play could not start it.
        Assert.True(File.GetUnixFileMode(run.App("IFSCL/IFSCL.x86_64")).HasFlag(UnixFileMode.UserExecute));
        Assert.True(File.Exists(run.App("IFSCL/IFSCL/readme.txt")));
        // A successful install removes the patch list, the downloaded archive and the
        // PendingInstallation pref; that pref is what the crash test uses to detect an interrupted
        // install.
        Assert.False(File.Exists(run.App("IFSCL/FilesToRemoveOnPatch.txt")));
        Assert.False(File.Exists(run.App("IFSCL.zip")));
        Assert.False(PlayerPrefs.HasKey("PendingInstallation_IFSCL"));
    }

    [Fact]
    public void EncryptedBuildAsksItsPasswordAgainUntilItIsRight()
    {
        using var run = new LauncherRun();
        // Overwrites the default builds/IFSCL.zip before Start, so the launcher downloads the
        // encrypted archive instead.
        Build(Path.Combine(run.Data, "builds/IFSCL.zip"), "secret", "IFSCL.x86_64=x", "IFSCL/readme.txt=r");
        run.Start().WaitScreen("Do you wish to install it?");
        run.Do("click Close").Do("click Install");
        run.WaitScreen("PASSWORD REQUIRED");
        // Validate stays greyed while the password field is empty, and clicking it then leaves the
        // popup open.
        Assert.Contains("[OK] Validate (greyed)", run.Screen);
        run.Do("click OK");
        Assert.Contains("PASSWORD REQUIRED", run.Screen);
        run.Do("type Password wrong").Do("click OK");
        run.WaitScreen("Password mismatch");
        run.Do("type Password secret").Do("click OK");
        Assert.True(run.Until(() => File.Exists(run.App("IFSCL/IFSCL/readme.txt")) && !File.Exists(run.App("IFSCL.zip"))));
        Assert.False(PopupsManager.Instance.background.gameObject.activeSelf);
    }

    [Fact]
    public void PatchForTheInstalledVersionReplacesOnlyItsFilesAndRemovesTheListedOnes()
    {
        using var run = new LauncherRun();
        // The patch holds a new readme and a FilesToRemoveOnPatch.txt that lists obsolete.txt.
        Build(Path.Combine(run.Data, "builds/patch.zip"), null, "IFSCL/readme.txt=patched", "FilesToRemoveOnPatch.txt=obsolete.txt");
        // A patch entry is "version;url". {server} is replaced with the harness server's URL, as
        // the log check below confirms.
        run.SetConfig("patches", "IFSCL", "3.5.0.0;{server}/builds/patch.zip");
        run.Start().WaitScreen("(0.1 MB)");
        // These files are created after Start and before the version is marked installed, so they
        // look like an existing 3.5.0 install.
        Directory.CreateDirectory(run.App("IFSCL"));
        File.WriteAllText(run.App("IFSCL/obsolete.txt"), "");
        File.WriteAllText(run.App("IFSCL/kept.txt"), "");
        run.Installed("3.5.0.0");
        Assert.Contains("Current: 3.5.0 → Latest: 3.6.2 (patch available)", run.Screen);
        run.Do("click Update");
        run.WaitScreen("Downloading version 3.6.2 (");
        Assert.True(run.Until(() => run.Log.Any(l => l.Contains("Installation finished after"))));
        Assert.Contains("Starting download from: " + run.Server.Url + "/builds/patch.zip", string.Join("\n", run.Log));
        Assert.Equal("patched", File.ReadAllText(run.App("IFSCL/IFSCL/readme.txt")));
        Assert.True(File.Exists(run.App("IFSCL/kept.txt")));
        // The listed file and the list itself are both gone, and no IFSCL_old backup is left
        // behind.
        Assert.False(File.Exists(run.App("IFSCL/obsolete.txt")) || File.Exists(run.App("IFSCL/FilesToRemoveOnPatch.txt")) || Directory.Exists(run.App("IFSCL_old")));
    }

    [Fact]
    public void CheckPatchAvailabilityPicksTheLatestPatchThatAppliesToTheInstalledVersion()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        // A trailing '+' sets versionPlus and is stripped before the version is parsed.
        Func<string, string, PatchData> patch = (v, url) => new PatchData { version = global::Version.CreateFromFullNumber(v.TrimEnd('+')), versionPlus = v.EndsWith("+"), URL = url };
        Manager.onlineData.patches = new[] { patch("3.4.0.0+", "a"), patch("3.5.0.0", "b"), patch("3.5.1.0", "c"), patch("3.5.1.0+", "") };
        Manager.currentVersion = global::Version.CreateFromFullNumber("3.5.0.0");
        // 3.5.0 exactly matches the patch at index 1, "b".
        Manager.CheckPatchAvailability();
        Assert.Equal(1, Manager.patchId);
        Manager.currentVersion = global::Version.CreateFromFullNumber("3.5.2.0");
        Manager.CheckPatchAvailability();
        Assert.Equal(0, Manager.patchId);
        // 3.3.0 is older than every listed patch, so patch mode is off.
        Manager.currentVersion = global::Version.CreateFromFullNumber("3.3.0.0");
        Manager.CheckPatchAvailability();
        Assert.False(Manager.patchMode);
        // With no patch list, an older install shows the full download size again.
        Manager.onlineData.patches = null;
        run.Installed("3.5.0.0");
        Assert.Contains("Current: 3.5.0 → Latest: 3.6.2 (0.1 MB)", run.Screen);
    }

    [Fact]
    public void DownloadErrorsAndTheSiteUrlGiveTheirStates()
    {
        using var run = new LauncherRun();
        File.WriteAllText(Path.Combine(run.Data, "builds/bad.zip"), "not a zip");
        using (var huge = File.Create(Path.Combine(run.Data, "builds/huge.zip")))
            huge.SetLength(DriveInfo.GetDrives().Max(d => { try { return d.AvailableFreeSpace; } catch (Exception) { return 0L; } }) + (1L << 30));
        run.SetConfig("URL", "IFSCL", "cl.fr");
        run.Start().WaitScreen("Do you wish to install it?");
        run.Do("click Install");
        // A URL value that is not a server path makes Install open a web page instead of
        // downloading.
        run.WaitPrinted("open http://en.fansite.example/ifscl/download.cl");

        // Both a missing file and a file that is not a zip end in the download error status; the
        // second adds detail after the colon.
        foreach (var (file, status) in new[] { ("missing.zip", "An error has occurred during the download"), ("bad.zip", "An error has occurred during the download: ") })
        {
            run.SetConfig("URL", "IFSCL", "{server}/builds/" + file);
            // F5 fetches the online data again so the new URL takes effect.
            run.Do("key F5");
            run.WaitScreen("Do you wish to install it?");
            run.Do("click Install");
            run.WaitScreen(status);
        }

        run.SetConfig("URL", "IFSCL", "{server}/builds/huge.zip");
        run.Do("key F5");
        run.WaitScreen("Do you wish to install it?");
        run.Do("click Install");
        // The oversized download must bring up a tryAgain prompt within 5 seconds, and retrying
        // brings it up again.
        Assert.True(run.Until(() => run.Screen.Contains("[tryAgain]"), 5), run.Screen);
        run.Do("click tryAgain");
        Assert.True(run.Until(() => run.Screen.Contains("[tryAgain]"), 5), run.Screen);
        // Cancelling from that prompt reports a download error and deletes the partial archive.
        run.Do("click cancel");
        run.WaitScreen("An error has occurred during the download: ");
        Assert.False(File.Exists(run.App("IFSCL.zip")));
    }

    [Fact]
    public void CancelAsksThenStopsTheDownloadOrPutsBackTheOldCopy()
    {
        using var run = new LauncherRun();
        run.Start().WaitScreen("(0.1 MB)");
        // Answering no to the cancel question lets the download continue; yes stops it and deletes
        // the archive.
        run.Do("click Install").Do("click Cancel").Do("click no");
        Assert.Contains("Downloading version 3.6.2", run.Screen);
        run.Do("click Cancel").Do("click yes");
        run.WaitScreen("Do you wish to install it?");
        Assert.False(File.Exists(run.App("IFSCL.zip")));

        // An encrypted build makes the update stop at the password prompt, which gives the test a
        // point at which to cancel mid-install.
        Build(Path.Combine(run.Data, "builds/enc.zip"), "secret", "IFSCL/readme.txt=new");
        run.SetConfig("URL", "IFSCL", "{server}/builds/enc.zip");
        run.Do("key F5");
        Directory.CreateDirectory(run.App("IFSCL"));
        // old.txt marks the existing install that cancelling must put back.
        File.WriteAllText(run.App("IFSCL/old.txt"), "");
        run.WaitScreen("Do you wish to install it?");
        run.Installed("3.5.0.0");
        run.Do("click Update");
        run.WaitScreen("PASSWORD REQUIRED");
        run.Do("click PasswordPopup/Cancel").Do("click yes");
        run.WaitScreen("Retrieving data");
        // After cancelling, the old copy is restored in place, with no archive and no IFSCL_old
        // backup remaining.
        Assert.True(File.Exists(run.App("IFSCL/old.txt")));
        Assert.False(File.Exists(run.App("IFSCL.zip")) || Directory.Exists(run.App("IFSCL_old")));
    }

    [Fact]
    public void CrashedInstallationIsOfferedOnTheNextStart()
    {
        // Runs once per choice, each time with a fresh run and home folder.
        foreach (string choice in new[] { "crashedInstallResume", "cancel" })
        {
            using var run = new LauncherRun();
            Directory.CreateDirectory(run.App());
            // Places the build in the app folder as if its download had finished.
            File.Copy(Path.Combine(run.Data, "builds/IFSCL.zip"), run.App("IFSCL.zip"));
            File.WriteAllText(Path.Combine(run.Home, "prefs"), "non_desktop\tint\t1\nPendingInstallation_IFSCL\tstring\t3.6.2.0\n");
            run.Start().WaitScreen("[crashedInstallResume]");
            run.Do("click " + choice);
            // Either choice deletes the archive, but only resuming unpacks the game.
            Assert.True(run.Until(() => !File.Exists(run.App("IFSCL.zip"))));
            Assert.Equal(choice != "cancel", File.Exists(run.App("IFSCL/IFSCL/readme.txt")));
        }
    }

    [Fact]
    public void UninstallAsksThenWaitsForTheGameToCloseAndDeletesIt()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        RealGame(run);
        run.Installed("3.6.2.0");
        try
        {
            run.Do("click Close").Do("click Play");
            Assert.True(run.Until(() => Manager.isPlaying));
            // While the game is still running, the launcher shows a Close dialog and keeps the
            // folder.
            run.Do("click Uninstall").Do("click uninstall");
            run.WaitScreen("[Close]");
            Assert.True(Directory.Exists(run.App("IFSCL")));
        }
        finally
        {
            StopGame(run);
        }
        // Once the game process is killed, the uninstall proceeds and the launcher offers to
        // install again.
        run.WaitScreen("Do you wish to install it?");
        Assert.False(Directory.Exists(run.App("IFSCL")));
    }

    [Fact]
    public void PlayStartsTheGameAndClosesTheLauncherWhenAsked()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("(0.1 MB)");
        RealGame(run);
        run.Installed("3.6.2.0");
        try
        {
            run.Do("click Play");
            Assert.True(run.Until(() => Manager.isPlaying));
            // The first Play leaves the launcher running; with closeAfterPlay set, the second Play
            // stops the player loop.
            Assert.True(PlayerLoop.isRunning);
            WindowManager.closeAfterPlay = true;
            run.Do("click Play");
            Assert.False(PlayerLoop.isRunning);
        }
        finally
        {
            StopGame(run);
        }
    }

    [Fact]
    public void RefreshAfterMaintenanceF5AndTheIntervalFetchTheDataAgain()
    {
        using var run = new LauncherRun();
        // Writing "2" to the mode sheet produces the maintenance screen, and writing "0" later
        // restores normal data.
        File.WriteAllText(run.ModeSheet, "2");
        run.Start().WaitScreen("Maintenance in progress");
        // The Refresh button appears only after a delay, so the wait allows up to 8 seconds.
        run.WaitScreen("[Refresh]", 8);
        File.WriteAllText(run.ModeSheet, "0");
        run.Do("click Refresh");
        run.WaitScreen("(3.6.2) (0.1 MB)");
        run.SetConfig("curVerNum", "IFSCL", "3.7.0.0");
        run.Do("key F5");
        run.WaitScreen("(3.7.0) (0.1 MB)");
        run.SetConfig("curVerNum", "IFSCL", "3.8.0.0");
        // Moves the private lastRefresh field 11 minutes into the past so the periodic refresh
        // fires and picks up 3.8.0 without a real wait.
        typeof(WindowManager).GetField("lastRefresh", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, DateTime.Now.AddMinutes(-11));
        run.WaitScreen("(3.8.0) (0.1 MB)");
    }
}
