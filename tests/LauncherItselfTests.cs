/*
 * Checks the launcher's own behavior rather than a game's: its window title and desktop warning,
 * language choice and fallback, settings menus, self-update states, Discord presence, quitting
 * during a download, log key sequences and focus handling. Tests drive a LauncherRun harness with
 * text commands and read its Screen and Printed output. Restart checks which choices persist, and
 * some tests read or set singleton fields directly. The helpers copy /bin/sleep under a chosen
 * path to get a named long-running process, send key sequences one key at a time, and look up
 * settings buttons by id.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LauncherItselfTests
{
    // A long-running program copied under the name given (the Discord client, a game), started with an argument.
    static Process Program(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        // Overwrites any existing file. The argument 300 keeps the process alive for 300 seconds
        // unless the caller kills it first.
        File.Copy("/bin/sleep", path, true);
        return Process.Start(path, "300");
    }

    /// <summary>
    /// Sends each name as its own key command, in order, whereas a single "key A B" command would
    /// carry them together.
    /// </summary>
    static void Keys(LauncherRun run, string keys)
    {
        foreach (string key in keys.Split(' '))
            run.Do("key " + key);
    }

    static SettingsButton Setting(int id)
    {
        // Searches the buttons of the settings page that is open when it is called; First throws
        // if no button has that id.
        return PopupsManager.Settings.buttons.First(b => b.id == id);
    }

    [Fact]
    public void WindowShowsTheVersionTheCreditsAndTheDesktopWarningUntilToldNotTo()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Title: Rentavex Launcher v.1.4.0\n");
        Assert.Contains("Credits: Unofficial Code Lyoko fan games.", run.Screen);
        // Holding LeftCtrl with LeftShift adds the build number to the title, and a fresh screen
        // capture no longer shows it.
        run.Do("key LeftCtrl LeftShift");
        Assert.Contains("Title: Rentavex Launcher v.1.4.0 [ build 7 ]", run.Screen);
        run.Do("screen");
        Assert.Contains("Title: Rentavex Launcher v.1.4.0\n", run.Screen);

        Assert.Contains("Title: WARNING", run.Screen);
        // The don't-show-again choice survives Restart, so the warning stays hidden.
        run.Do("click unix_desktopWarning_dontShowAgain");
        Assert.DoesNotContain("Title: WARNING", run.Screen);
        run.Restart().WaitScreen("Do you wish to install it?");
        Assert.DoesNotContain("Title: WARNING", run.Screen);
    }

    [Fact]
    public void LanguageChosenFromTheFlagsChangesEveryTextAndIsKept()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        run.Do("click Language");
        // The flag list offers six languages; choosing one closes the list and retranslates the
        // screen.
        foreach (string flag in new[] { "en", "fr", "es", "it", "pl", "pt" })
            Assert.Contains("[" + flag + "]", run.Screen);
        run.Do("click fr");
        Assert.Contains("Status: Ce jeu n'est pas installé sur votre ordinateur", run.Screen);
        Assert.Contains("[Install] INSTALLER", run.Screen);
        Assert.DoesNotContain("[pt]", run.Screen);

        // The chosen language is kept across Restart.
        run.Restart().WaitScreen("Souhaitez vous l'installer ?");
        run.Do("click Options");
        Assert.Contains("Title: PARAMÈTRES", run.Screen);
    }

    [Fact]
    public void SystemLanguageIsTheDefaultAndTranslationsFallBackToEnglish()
    {
        CultureInfo ui = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("es-ES");
        try
        {
            using var run = new LauncherRun().Start();
            run.WaitScreen("[Install] INSTALAR");
        }
        finally
        {
            // Restores the UI culture in finally so later tests do not inherit es-ES.
            CultureInfo.CurrentUICulture = ui;
        }
        using (var run = new LauncherRun())
        {
            // A saved language the launcher does not offer ("de") falls back to English.
            File.WriteAllText(Path.Combine(run.Home, "prefs"), "Language\tstring\tde\n");
            run.Start().WaitScreen("[Install] INSTALL");
        }
        Assert.Equal("fr", Localization.GetLanguage(SystemLanguage.French));
        Assert.Equal("en", Localization.GetLanguage(SystemLanguage.Japanese));
        Assert.Equal("Paramètres", Localization.getSettings("settings", "fr"));
        Assert.Equal("Back", Localization.getGeneric("back", "fr"));
        // An unknown language code falls back to English, and a missing key yields "NOTFOUND : "
        // followed by the key.
        Assert.Equal("Settings", Localization.getSettings("settings", "xx"));
        Assert.Equal("NOTFOUND : nothing", Localization.getSettings("nothing", "fr"));
    }

    [Fact]
    public void SettingsMenusWorkAndTheirChoicesAreKept()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        run.Do("click Options");
        Assert.Contains("[Setting6] About the Rentavex Launcher", run.Screen);
        Assert.Equal(SettingsButton.ButtonType.Update, Setting(0).type);
        Assert.Equal(0, Setting(0).value);

        // Setting4 opens the refresh-interval choices. Setting2 there sets autoRefresh to 5 and
        // turns button 2 into a toggle with value 1; Setting10 goes back.
        run.Do("click Setting4");
        Assert.Contains("[Setting5] Every 60 minutes", run.Screen);
        Assert.Equal(1, Setting(3).value);
        run.Do("click Setting2");
        Assert.Equal(5, WindowManager.autoRefresh);
        Assert.Equal((SettingsButton.ButtonType.Toggle, 1), (Setting(2).type, Setting(2).value));
        Assert.Equal(SettingsButton.ButtonType.Button, Setting(3).type);
        run.Do("click Setting10");
        Assert.Contains("Title: SETTINGS", run.Screen);
        run.Do("click Setting3");
        Assert.True(WindowManager.closeAfterPlay);

        // The Discord submenu greys its choices while no Discord process is running.
        run.Do("click Setting1");
        Assert.Contains("[Setting0] Discord: not running (greyed)", run.Screen);
        Assert.Contains("[Setting6] Game being played (greyed)", run.Screen);
        run.Do("key Escape");
        // Setting0 opens the launcher's self-updater status, and Close returns to the settings
        // page.
        run.Do("click Setting0");
        Assert.Contains("Status: Rentavex is up to date (1.4.0)", run.Screen);
        Assert.DoesNotContain("Title: SETTINGS", run.Screen);
        run.Do("click Close");
        Assert.Contains("Title: SETTINGS", run.Screen);

        run.Do("click Setting6");
        Assert.Contains("[ build 7 ]", run.Screen);
        Assert.Contains("[about_changelog]", run.Screen);
        run.Do("click ok");
        Assert.Contains("Title: SETTINGS", run.Screen);
        run.Do("key Escape");
        Assert.DoesNotContain("Title: SETTINGS", run.Screen);

        run.Do("click Discord");
        // In the Discord menu, Setting1 opens the invite link.
        run.Do("click Setting1");
        Assert.Contains("open https://discord.gg/ExampleInviteB", run.Printed);

        run.Restart().WaitScreen("Do you wish to install it?");
        Assert.Equal((5, true), (WindowManager.autoRefresh, WindowManager.closeAfterPlay));
    }

    [Fact]
    public void ObsoleteLauncherOffersItsDownloadPage()
    {
        using var run = new LauncherRun();
        run.SetConfig("curVerNum", "Rentavex", "1.5.0.0");
        // 1572864 bytes is 1.5 × 1048576, which the launcher shows as 1.5 MB.
        File.WriteAllBytes(Path.Combine(run.Data, "builds/RentavexLauncher.html"), new byte[1572864]);
        run.Start().WaitScreen("Current: 1.4.0 → Latest: 1.5.0");
        Assert.True(run.Until(() => RentavexVersionManager.instance.onlineData.downloadSize != 0));
        run.Do("click Close").Do("click Close").Do("click Options").Do("click Setting0");
        Assert.Contains("Current: 1.4.0 → Latest: 1.5.0 (1.5 MB)", run.Screen);
        Assert.Contains("Do you wish to install it?", run.Screen);
        // For the launcher itself, Update opens the download page instead of installing.
        run.Do("click Update");
        Assert.Contains("open " + run.Server.Url + "/builds/RentavexLauncher.html", run.Printed);
        run.Do("click Close");
        Assert.DoesNotContain("SELF-UPDATER", run.Screen);
    }

    [Fact]
    public void UnsupportedLauncherLocksTheGamesAndUpToDateOffersRefresh()
    {
        using var run = new LauncherRun();
        run.SetConfig("curVerNum", "Rentavex", "1.5.0.0");
        // The earliest supported version, 1.4.1, is newer than the running 1.4.0, so the launcher
        // is unsupported and the game is locked.
        run.SetConfig("earSupVerNum", "Rentavex", "1.4.1.0");
        run.Start().WaitScreen("This game needs a newer version of Rentavex");
        Assert.Contains("This version of Rentavex is no longer supported", run.Screen);
        Assert.Contains("[Update] UPDATE", run.Screen);

        run.SetConfig("curVerNum", "Rentavex", "1.4.0.7");
        run.Do("key F5").WaitScreen("Rentavex is up to date (1.4.0)");
        run.WaitScreen("Do you wish to install it?");
        Assert.DoesNotContain("[Refresh] Refresh", run.Screen);
        // The Refresh button appears only after a delay of up to 8 seconds.
        run.WaitScreen("[Refresh] Refresh", 8);
        run.Do("click Refresh");
        run.WaitScreen("Rentavex is up to date (1.4.0)");

        RentavexVersionManager manager = RentavexVersionManager.instance;
        // Listing the running version as unsupported switches the state to Unsupported with an
        // Update button.
        manager.onlineData.unsupVer = new[] { new UnsupVerData { version = Version.CreateFromFullNumber("1.4.0.7") } };
        manager.SetStateWithOnlineData();
        Assert.Equal(RentavexVersionManager.State.Unsupported, manager.state);
        Assert.Contains("[Update] UPDATE", run.Screen);
        // With includeRentavex set, the download URL is emptied and the Update button disappears.
        manager.onlineData.unsupVer[0].includeRentavex = true;
        manager.SetStateWithOnlineData();
        Assert.Equal("", manager.onlineData.URL);
        run.Do("screen");
        Assert.DoesNotContain("[Update] UPDATE", run.Screen);
    }

    [Fact]
    public void UnsupVerFromTheSheetAndMaintenanceReachTheSelfUpdater()
    {
        using var run = new LauncherRun();
        run.SetConfig("unsupVer", "Rentavex", "1.4.0.6;!1.4.0.7");
        run.Start().WaitScreen("This version of Rentavex is no longer supported");
        Assert.DoesNotContain("[Update] UPDATE", run.Screen);

        // Maintenance mode replaces the unsupported status in the self-updater after F5.
        File.WriteAllText(run.ModeSheet, "2");
        run.Do("key F5");
        run.WaitScreen("Status: Maintenance in progress, please come back later\n");
    }

    [Fact]
    public void DiscordPresenceFollowsTheLauncherTheDownloadAndTheGameAsSettingsAllow()
    {
        using var run = new LauncherRun();
        using Process discord = Program(Path.Combine(run.Folder, "x", "Discord"));
        try
        {
            run.Start().WaitPrinted("presence: details=\"Rentavex Launcher 1.4.0\"");
            run.WaitScreen("Do you wish to install it?");
            run.Do("click Install");
            run.WaitPrinted("presence: details=\"Downloading IFSCL 3.6.2\" state=\"0% completed\"");
            run.WaitPrinted("presence: details=\"Installing IFSCL 3.6.2\"");
            run.WaitPrinted("% completed\" large=\"Installing IFSCL 3.6.2\"");
            run.WaitScreen("[Play] PLAY");

            using Process game = Program(run.App("IFSCL/IFSCL.x86_64"));
            try
            {
                run.Do("click Play");
                run.WaitPrinted("presence: details=\"Playing IFSCL");
                Assert.DoesNotContain("start=0 ", run.Printed.Split('\n').Last(l => l.Contains("Playing IFSCL")));

                // In the Discord submenu, Setting7 makes the next presence line carry start=0.
                run.Do("click Options").Do("click Setting1").Do("click Setting7");
                Assert.Contains("start=0 ", run.Printed.Split('\n').Last(l => l.Contains("presence")));
                // Setting2 and Setting6 switch presence back to the launcher's own details, and
                // both choices persist: after Restart, displayDownloads and displayPlaying read
                // false.
                run.Do("click Setting2").Do("click Setting6");
                Assert.Contains("details=\"Rentavex Launcher 1.4.0\"", run.Printed.Split('\n').Last(l => l.Contains("presence")));
            }
            finally
            {
                game.Kill();
            }
            run.Restart().WaitScreen("[Play] PLAY");
            Assert.False(DiscordRichPresence.instance.displayDownloads || DiscordRichPresence.instance.displayPlaying);
            // Setting1 in the Discord submenu turns presence off, which clears it and greys the
            // dependent choices.
            run.Do("click Options").Do("click Setting1").Do("click Setting1");
            Assert.Equal("[Discord] presence cleared", run.Printed.Trim().Split('\n').Last(l => l.StartsWith("[Discord]")));
            Assert.Contains("[Setting4] Launcher being updated (greyed)", run.Screen);
        }
        finally
        {
            discord.Kill();
        }
    }

    [Fact]
    public void DiscordChoicesDependOnTheirParents()
    {
        using var run = new LauncherRun().Start();
        DiscordRichPresence drpc = DiscordRichPresence.instance;
        // The presence object stays inactive while no Discord process is running.
        Assert.False(drpc.gameObject.activeSelf);
        // Turning off a parent pref makes its child flag read false and writes 0 to the child
        // pref.
        PlayerPrefs.SetInt("DRPC_dispDown", 0);
        PlayerPrefs.SetInt("DRPC_dispKolUp", 0);
        drpc.LoadPreferences();
        Assert.False(drpc.displayDownloadInfo || drpc.displayRentavexUpdatesInfo);
        Assert.Equal(0, PlayerPrefs.GetInt("DRPC_dispDownInfo", 1));
        Assert.True(drpc.displayPlaying && drpc.displayPlayingInfo);
        // closeAfterPlay hides the playing presence, since the launcher closes when a game starts.
        WindowManager.closeAfterPlay = true;
        Assert.False(drpc.displayPlaying || drpc.displayPlayingInfo);
        drpc.displayDownloads = true;
        // With showRichPresence off, displayDownloads reads false even right after being set to
        // true.
        drpc.showRichPresence = false;
        Assert.False(drpc.displayDownloads);
        // CheckPrefsLogic returns true here and saves DRPC_show as 0.
        Assert.True(drpc.CheckPrefsLogic());
        Assert.Equal(0, PlayerPrefs.GetInt("DRPC_show", 1));
    }

    [Fact]
    public void QuittingWhileDownloadingAsksThenCancelsUnlessLeftShiftIsHeld()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        run.Do("click Install").Do("quit");
        Assert.Contains("A download is in progress.", run.Screen);
        Assert.True(PlayerLoop.isRunning);
        // Confirming the quit stops the loop and deletes the partial archive.
        run.Do("click quit");
        Assert.False(PlayerLoop.isRunning);
        Assert.False(File.Exists(run.App("IFSCL.zip")));

        run.Restart().WaitScreen("Do you wish to install it?");
        // With LeftShift in the same command, quitting ends at once without the prompt.
        run.Do("click Install").Do("key LeftShift ; quit");
        Assert.False(PlayerLoop.isRunning);

        run.Restart().WaitScreen("Do you wish to install it?");
        run.Do("quit");
        Assert.False(PlayerLoop.isRunning);
    }

    [Fact]
    public void KeySequencesSaveTheLogToTheDesktopOrCopyIt()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        string file = Path.Combine(run.Home, "Desktop", "RentavexLog.html");
        // This sequence lacks the RightArrow before B A, so it saves nothing.
        Keys(run, "UpArrow UpArrow DownArrow DownArrow LeftArrow RightArrow LeftArrow B A");
        Assert.False(File.Exists(file));
        Keys(run, "UpArrow UpArrow DownArrow DownArrow LeftArrow RightArrow LeftArrow RightArrow B A");
        Assert.Contains("### Online data from fallback server", File.ReadAllText(file));
        Assert.Contains("LOG SAVED TO DESKTOP", run.Screen);
        Assert.Contains("[untranslated_Show file in explorer]", run.Screen);

        // A different sequence, ending A B, copies the log to the clipboard instead.
        Keys(run, "LeftArrow LeftArrow RightArrow RightArrow UpArrow DownArrow UpArrow DownArrow A B");
        Assert.Contains("LOG COPIED TO CLIPBOARD", run.Screen);
        Assert.Contains("clipboard set", run.Printed);
        Assert.Contains("### Online data from fallback server", GUIUtility.systemCopyBuffer);
    }

    [Fact]
    public void LosingFocusDarkensTheBackgroundAndStopsTheWindowsWork()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        UnityEngine.UI.Image background = WindowManager.instance.background;
        // Losing focus darkens the background to 18,18,18 and ignores the Ctrl+Shift shortcut;
        // regaining focus restores 53,53,53 and the shortcut works again.
        run.Do("focus off");
        Assert.Equal((Color)new Color32(18, 18, 18, 255), background.color);
        run.Do("key LeftCtrl LeftShift");
        Assert.DoesNotContain("[ build 7 ]", run.Screen);
        run.Do("focus on");
        Assert.Equal((Color)new Color32(53, 53, 53, 255), background.color);
        run.Do("key LeftCtrl LeftShift");
        Assert.Contains("[ build 7 ]", run.Screen);
    }
}
