/*
 * xUnit tests that drive the launcher through a LauncherRun: each sets the served sheets or local
 * files, starts the run, gives console commands through Do, and checks the text screen and the
 * printed output, where each opened address or folder appears as an open line. Installed leaves
 * the game installed at a chosen version with its known issues loaded, and Issues replaces the
 * known-issues sheet with the test's own CSV rows. Where a step needs a picture or a file the game
 * writes, the test sets UpdaterManager's data itself and raises the matching update callback.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AroundGameTests
{
    // Starts with IFSCL's data folder on disk, so the game counts as installed, and, once the known issues
    // came, gives the version that the blank key keeps getVersion from reading.
    static UpdaterManager Installed(LauncherRun run, string version)
    {
        Directory.CreateDirectory(run.App("IFSCL/IFSCL"));
        run.Start();
        var um = Object.FindObjectOfType<UpdaterManager>();
        Version v = Version.CreateFromFullNumber(version);
        // Assert.True fails the test here if Until reports that the online data, with issues for
        // this version, never arrived.
        Assert.True(run.Until(() => um.onlineData != null && um.onlineData.knownIssues.Get(v) != null));
        run.Installed(version);
        run.Do("click Close");
        return um;
    }

    static void Issues(LauncherRun run, string rows)
    {
        // The whole sheet file is overwritten; each row must end in \n, and the header gives
        // description columns for English and French only.
        File.WriteAllText(run.IssuesSheet, "ID,game,builds,type,descr_en,descr_fr\n" + rows);
    }

    [Fact]
    public void KnownIssuesOfTheInstalledVersionShowInTheUsersLanguageAndOpenTheChangelog()
    {
        using var run = new LauncherRun();
        // With the sample sheet this version has issues of one type, a crash, so the button is
        // named after that type.
        Installed(run, "3.6.2.0");
        Assert.Contains("[KnownIssues] CRASH", run.Screen);

        run.Do("click KnownIssues");
        Assert.Contains("Title: CRASHES DETECTED", run.Screen);
        Assert.Contains("- The game may crash on start on some Linux computers.", run.Screen);
        Assert.DoesNotContain("wrong colours", run.Screen);
        run.Do("click knownIssues_changelog");
        Assert.Contains("open https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID_1/", run.Printed);

        // Do returns the run, so commands chain; the popup is reopened after the switch to French
        // so its text can be read in that language.
        run.Do("click Language").Do("click fr").Do("click KnownIssues");
        Assert.Contains("- Le jeu peut planter au lancement sur certains ordinateurs Linux.", run.Screen);
    }

    [Fact]
    public void KnownIssuesKeepTheRowsOfTheGamePlatformAndBuildAndNameTheButtonForTheirType()
    {
        using var run = new LauncherRun();
        Issues(run, "1,IFSCL,\"win/3.6.2.0\nlin/3.5.0.0\",Softlock,Blocks the menu.,Bloque le menu.\n"
                  + "2,IFSCL,lin/3.5.0.0,Crash\n"
                  + "3,IFSCL,lin/3.5.0.0,Crash,Crashes at night.,Plante la nuit.\n"
                  + "4,IFSCL,win/3.5.0.0,Crash,Windows only.,Windows seulement.\n"
                  + "5,LyokoConquerors,lin/3.5.0.0,Crash,Other game.,Autre jeu.\n"
                  + "6,IFSCL,lin/3.5.0.0,Crash,,Vide en anglais.\n");
        Installed(run, "3.5.0.0");
        // The kept rows have two types, Softlock and Crash, so the button falls back to the
        // general KNOWN ISSUES title.
        Assert.Contains("[KnownIssues] KNOWN ISSUES", run.Screen);
        // In the regex below, \s+ allows only white space between the kept descriptions and the
        // update notice, so the text of any other row there would break the match.
        run.Do("click KnownIssues");
        // rows 2 and 4 to 6 (cut short, Windows, the other game, no English text) would come between these lines
        Assert.Matches(@"- Blocks the menu\.\s+- Crashes at night\.\s+There is an update available", run.Screen);

        // Spanish has no description column, so the English text shows under the Spanish title.
        run.Do("click ok").Do("click Language").Do("click es").Do("click KnownIssues");
        Assert.Contains("PROBLEMAS CONOCIDOS DETECTADOS", run.Screen);
        Assert.Contains("- Blocks the menu.", run.Screen);
    }

    [Fact]
    public void KnownIssuesWithoutTheUsersNorTheFirstLanguageReadNotFound()
    {
        using var run = new LauncherRun();
        // Only a French description exists, so the English user gets NOT FOUND rather than the
        // French text.
        File.WriteAllText(run.IssuesSheet, "ID,game,builds,type,descr_fr\n1,IFSCL,lin/3.6.2.0,Softlock,Bloque le menu.\n");
        Installed(run, "3.6.2.0");
        Assert.Contains("[KnownIssues] SOFTLOCK", run.Screen);
        run.Do("click KnownIssues");
        Assert.Contains("- NOT FOUND", run.Screen);
    }

    [Fact]
    public void TrailerShowsOnceItsPictureCameAndOpensTheVideo()
    {
        using var run = new LauncherRun();
        // The trailer ID and playlist are set for the first game only; the thumbnail address
        // awaited below is built from the ID.
        run.SetConfig("trailerID", "IFSCL", "abc123");
        run.SetConfig("trailerListID", "IFSCL", "PL42");
        run.Start().WaitScreen("Do you wish to install it?");
        Assert.True(run.Until(() => run.Log.Exists(l => l.Contains("i.ytimg.com/vi/abc123/mqdefault.jpg"))));
        Assert.DoesNotContain("[Trailer]", run.Screen);

        // what GetTrailerThumb does with the picture it got
        OnlineDataGame data = Object.FindObjectOfType<UpdaterManager>().onlineData;
        data.trailerPic = Sprite.Create(new Texture2D(320, 180), new Rect(0, 0, 320, 180), new Vector2(.5f, .5f));
        data.onDataUpdate.Invoke("trailerPic");
        run.Do("click Trailer");
        Assert.Contains("[Trailer] Trailer", run.Screen);
        // The watch address joins the two configured IDs, abc123 as v and PL42 as list.
        Assert.Contains("open http://www.youtube.com/watch?v=abc123&list=PL42", run.Printed);

        run.Do("click LyokoConquerors");
        run.WaitScreen("not available for your computer");
        Assert.DoesNotContain("[Trailer]", run.Screen);

        // a picture that comes once a refresh has begun
        data = Object.FindObjectOfType<UpdaterManager>().onlineData;
        run.Do("key F5");
        // A refresh has started, and this update goes to the data object read before it; nothing
        // is asserted, so the test passes as long as the call throws nothing.
        data.onDataUpdate.Invoke("trailerPic");
    }

    [Fact]
    public void SideButtonsOpenTheGamesLinksAndMenus()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it?");
        run.Do("click Close");
        // Each click must end the output with its own command line and exactly one open line, so a
        // button that opened nothing, or more than one address, fails EndsWith.
        foreach (var (button, link) in new[] {
            ("Changelog", "https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID_1/"), ("Website", "http://en.fansite.example/ifscl"),
            ("Youtube", "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID"), ("Forum", "http://forum.fansite.example/viewtopic.php?p=1001"),
            ("Facebook", "https://www.facebook.com/examplegamepage1"), ("Reddit", "https://www.reddit.com/r/example/comments/example/example_fangames/") })
            Assert.EndsWith("> click " + button + "\nopen " + link + "\n", run.Do("click " + button).Printed);
        Assert.Contains("[InstallationFolder] Installation folder (greyed)", run.Screen);
        Assert.Contains("[PluginsFolder] Plugins folder (greyed)", run.Screen);

        run.Do("click PluginsFolder/Tooltip");
        Assert.Contains("LyokoAPI allows you to use Plugins", run.Screen);
        Assert.DoesNotContain("does not integrate LyokoAPI", run.Screen);
        run.Do("click pluginsFolder_discord");
        Assert.Contains("open https://discord.gg//ExampleInviteC", run.Printed);

        run.Do("click Discord");
        Assert.Contains("Title: DISCORD", run.Screen);
        run.Do("click Close").Do("click Language");
        Assert.Contains("[pt]", run.Screen);
        run.Do("click Options");
        Assert.Contains("Title: SETTINGS", run.Screen);

        run.Do("click Close").Do("click LyokoConquerors");
        run.WaitScreen("not available for your computer");
        // For the second game the Website button is greyed, and Discord opens a different invite
        // from the first game's.
        Assert.Contains("[Website] Website (greyed)", run.Screen);
        run.Do("click Discord");
        Assert.Contains("open https://discord.gg/ExampleInviteA", run.Printed);
    }

    [Fact]
    public void FolderButtonsOfAnInstalledGameCreateAndOpenTheirFolders()
    {
        using var run = new LauncherRun();
        UpdaterManager um = Installed(run, "3.6.2.0");
        run.Do("click InstallationFolder");
        // The folder opened is the game's own folder under the app folder, not the data folder
        // created inside it.
        Assert.Contains("open " + run.App("IFSCL") + "\n", run.Printed);
        Assert.Contains("[SavedDataFolder] Saved data folder (greyed)", run.Screen);
        Assert.Contains("[PluginsFolder] Plugins folder (greyed)", run.Screen);
        run.Do("click PluginsFolder/Tooltip");
        Assert.Contains("This game does not integrate LyokoAPI", run.Screen);

        // what getVersion reads from the game's saved-data path file, then tells
        string saves = Path.Combine(run.Home, "saves");
        // Reflection writes the property, and raising updateStateCallback with the unchanged state
        // makes the screen read it again.
        typeof(UpdaterManager).GetProperty("SavedDataPath").SetValue(um, saves);
        um.updateStateCallback.Invoke(um.state);
        run.Do("click ok").Do("click SavedDataFolder").Do("click PluginsFolder");
        Assert.Contains("open " + saves + "\n", run.Printed);
        Assert.Contains("open " + Path.Combine(saves, "LyokoAPI_UserFile") + "\n", run.Printed);
        // The test never made this folder, so the plugins button must create it as well as open
        // it.
        Assert.True(Directory.Exists(Path.Combine(saves, "LyokoAPI_UserFile")));
        run.Do("click PluginsFolder/Tooltip");
        Assert.DoesNotContain("does not integrate LyokoAPI", run.Screen);
    }

    [Fact]
    public void StatusQuestionMarkOpensTheStatesHelpAndTheDescriptionTheChangelog()
    {
        using var run = new LauncherRun();
        // A mode sheet holding 2 puts the launcher in maintenance, as the awaited text shows.
        File.WriteAllText(run.ModeSheet, "2");
        run.Start().WaitScreen("Maintenance in progress");
        run.Do("click Close").Do("link Description 1");
        Assert.Contains("open https://docs.google.com/document/d/EXAMPLE_DOCUMENT_ID_1/", run.Printed);
        run.Do("link Status 1");
        Assert.Contains("We are currently performing some updates in our online database", run.Screen);
    }

    [Fact]
    public void LinksInTextsStartAProgramOpenAStatePopupOrElseTheirAddress()
    {
        using var run = new LauncherRun();
        string made = Path.Combine(run.Folder, "made");
        // Four links, one each: process_ runs the rest as a program (touch creates made), an
        // address opens as given, changelog_Nobody matches no game and is opened as raw text, and
        // stateNoConnexion_popup opens that state's help popup.
        Issues(run, "1,IFSCL,lin/3.6.2.0,Crash,<link=process_touch " + made + ">a</link> <link=https://help.example/x>b</link> "
                  + "<link=changelog_Nobody>c</link> <link=stateNoConnexion_popup>d</link>,\n");
        Installed(run, "3.6.2.0");
        run.Do("click KnownIssues").Do("link Description 1").Do("link Description 2").Do("link Description 3");
        // The program runs apart from the click, so the test waits for the file rather than
        // checking at once.
        Assert.True(run.Until(() => File.Exists(made)));
        Assert.Contains("open https://help.example/x\n", run.Printed);
        Assert.Contains("open changelog_Nobody\n", run.Printed);
        run.Do("link Description 4");
        Assert.Contains("can't stablish a connection to the Internet", run.Screen);
    }
}
