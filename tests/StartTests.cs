/*
 * Starts the launcher against a copy of the sample data and checks its window, game list and game
 * status, once as shipped and once after config cells are blanked before starting.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheWindowAndTheGameStatusFromTheOnlineData()
    {
        using var run = new LauncherRun().Start();
        run.WaitScreen("Do you wish to install it? (3.6.2) (");
        Assert.Contains("Title: Rentavex Launcher v.1.4.0", run.Screen);
        Assert.Contains("[IFSCL] IFSCL", run.Screen);
        Assert.Contains("[Install] INSTALL", run.Screen);

        run.Do("click LyokoConquerors");
        run.WaitScreen("This game is not available for your computer at the moment");
    }

    [Fact]
    public void ConfigCellsQuotedEmptyOrMissingFromAShortRowAreBlank()
    {
        using var run = new LauncherRun();
        run.SetConfig("URL", "IFSCL", "\"\"");
        // Dropping the trailing commas shortens the trailingListID row, so its later cells are
        // missing rather than empty; both edits happen before Start reads the sheet.
        File.WriteAllText(run.ConfigSheet, File.ReadAllText(run.ConfigSheet).Replace("trailerListID,,,", "trailerListID"));
        run.Start().WaitScreen("Status: This game is not available at the moment");
    }
}
