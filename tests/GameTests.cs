/*
 * End-to-end tests load the game scene with a per-test data folder and preset player preferences,
 * send it the text commands a player would type (tap x y, click object method, key name, wait
 * seconds) and check the rendered text screen. A saved board string lets a test begin from an
 * exact position; the board is five by five, written row by row from the top left, with 0 empty
 * and digit n shown as the nth letter. Static switches, such as the shop's paid flag and the
 * console writer, are put back before the assertions that follow them.
 */
using System;
using System.IO;
using System.Linq;
using Alpha;
using PriveLio.Store;
using UnityEngine;
using Xunit;

// each thing the game does, played through the example's scene and commands as a player types them
public class GameTests
{
    /// <summary>
    /// Each test instance gets its own GUID folder, so captures and rankings from one test stay out
    /// of the others.
    /// </summary>
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "MergeCityTests", Guid.NewGuid().ToString());

    // a later start; a saved board is "seed|start seed|next|score|merges|items|cells from the top left"
    private string Start(string savedBoard = null)
    {
        Engine.DataPath = dataPath;
        // Marking the tutorial done makes the scene open on the title screen.
        PlayerPrefs.SetInt("TUTORIAL_COMPLETE", 1);
        if (savedBoard != null)
        {
            PlayerPrefs.SetString("SAVED_BOARD", savedBoard);
        }
        // Preferences are saved before loading so the scene reads the values just set.
        PlayerPrefs.Save();
        Scene.Load(dataPath);
        // One second of waiting lets the opening settle before the first screen is taken.
        return Play("wait 1");
    }

    /// <summary>
    /// Commands run in order and only the screen after the last one is returned; the result of each
    /// Command call is dropped.
    /// </summary>
    private static string Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Scene.Command(command);
        }
        return Scene.Screen();
    }

    [Fact]
    public void TheFirstStartPlaysTheTutorial()
    {
        Scene.Load(dataPath);
        Assert.Contains("tutorialText: Tap the empty cell left", Scene.Screen());

        // Off-board, malformed and unknown commands come first; the tutorial must ignore them and
        // still end in one merge.
        string screen = Play("tap 9 9", "tap x", "click Nothing Go", "click UI", "key Foo", "wait x", "tap 0 0", "tap 1 2", "tap 3 2");

        Assert.Contains(". . . B .", screen);
        Assert.Contains("mergeText: 1", screen);
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_COMPLETE"));
    }

    [Fact]
    public void ALaterStartShowsTheTitleAndATouchStartsAGame()
    {
        Assert.Contains("touchScreen", Start());

        string screen = Play("click UI OnTouchScreen", "wait 1");

        Assert.Contains("board: STABLE", screen);
        Assert.Contains("itemText: 2", screen);
        Assert.Contains("messageText: Tap an empty cell", screen);
        Assert.DoesNotContain("touchScreen", screen);
    }

    [Fact]
    public void PlacingMergesScoresAndGrowsTheCity()
    {
        Start("1|1|1|0|9|2|11");

        // With next piece 1 and two 1s at the top left, the tap at (2,0) links three As into a B
        // on the tapped cell, and the merge count goes from 9 to 10.
        string screen = Play("tap 2 0");

        Assert.Contains(". . B . .", screen);
        Assert.Contains("scoreText: 60", screen);
        Assert.Contains("mergeText: 10", screen);
        Assert.Contains("gradeText: Lv 2", screen);
        Assert.Contains("messageText: Nothing can merge", screen);
        // The stored grade is one below the shown level: Lv 2 is saved as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("CITY_GRADE"));
    }

    [Fact]
    public void ALinkedEBecomesALandmarkThroughTheConfirmPopup()
    {
        Start("1|1|1|0|0|2|55511");

        // Tapping the middle of the three linked Es asks before turning them into a landmark.
        Assert.Contains("confirmPopup/messageText: Make these E", Play("tap 1 0"));
        string screen = Play("click confirmPopup OnClickYes");

        // The three Es become one F on the tapped cell, and the two As after them are untouched.
        Assert.Contains(". F . A A", screen);
        Assert.Contains("messageText: A landmark stands", screen);
    }

    [Fact]
    public void AnItemDestroysACellAndNothingHappensWithoutOne()
    {
        Start("1|1|1|0|0|1|1000000000000000000000003");

        // With one item, tapping the 1 at the top left offers to destroy it, and confirming spends
        // the item.
        string screen = Play("tap 0 0", "click confirmPopup OnClickYes");
        Assert.Contains("  . . . . .", screen);
        Assert.Contains("itemText: 0", screen);

        // Without items, tapping the C at the bottom right neither removes it nor opens the popup.
        screen = Play("tap 4 4");
        Assert.Contains(". . . . C", screen);
        Assert.DoesNotContain("confirmPopup", screen);
    }

    [Fact]
    public void TheShopSellsOnlyWhatIsPaid()
    {
        Start("1|1|1|0|0|0|");

        Assert.Contains("shopPopup", Play("click UI OnClickItem"));
        // Without payment the five-item button adds nothing.
        Assert.Contains("itemText: 0", Play("click shopPopup OnClickItem5"));
        UncleBill.paid = true;
        string screen = Play("click shopPopup OnClickItem15");
        // The paid flag is static, so it is cleared before asserting to keep later purchases
        // unpaid.
        UncleBill.paid = false;
        Assert.Contains("itemText: 15", screen);

        Assert.Contains("board: STABLE", Play("click shopPopup OnClickClose"));
    }

    [Fact]
    public void TheBalloonVideoGivesAnItem()
    {
        Start("1|1|1|0|29|2|11");

        // The merge that takes the count from 29 to 30 brings up the balloon.
        Assert.Contains("balloon", Play("tap 2 0"));
        string screen = Play("click UI OnClickBalloon");

        // Watching the balloon's video adds one item to the two held, giving 3, and removes the
        // balloon.
        Assert.Contains("itemText: 3", screen);
        Assert.DoesNotContain("balloon", screen);
    }

    [Fact]
    public void SettingsRestartOnlyWhenConfirmed()
    {
        Start("1|1|1|90|3|2|23");

        Assert.Contains("settingPopup", Play("click UI OnClickSetting"));
        Assert.Contains("restartPopup", Play("click settingPopup OnClickRestart"));
        // Declining the restart keeps the game, still at 3 merges.
        Assert.Contains("mergeText: 3", Play("click restartPopup OnClickNo"));

        string screen = Play("click UI OnClickSetting", "click settingPopup OnClickRestart", "click restartPopup OnClickYes");
        Assert.Contains("mergeText: 0", screen);
        Assert.Contains("board: STABLE", screen);
    }

    [Fact]
    public void GameOverContinuesThenInducesThenRecords()
    {
        // Every cell but the top left is filled and no items are held, so tapping (0,0) ends the
        // game.
        Start("1|1|1|500|12|0|0234134123123413412312341");

        Assert.Contains("continuePopup", Play("tap 0 0"));
        // After continuing, the next end goes through the confirm popup, and the end after that
        // offers the shop instead.
        Play("click continuePopup OnClickYes", "tap 0 0", "click confirmPopup OnClickYes");
        Assert.Contains("inducePopup", Play("tap 0 0"));
        Assert.Contains("shopPopup", Play("click inducePopup OnClickYes"));
        // Closing the shop returns to the same offer instead of ending the game.
        Assert.Contains("inducePopup", Play("click shopPopup OnClickClose"));

        string screen = Play("click inducePopup OnClickNo", "wait 7");
        Assert.Contains("firework", screen);
        Assert.Contains("gameover, tapToContinue", screen);
        // The capture is named after the final score, and the saved board is removed once the game
        // is over.
        Assert.True(File.Exists(Path.Combine(dataPath, "Capture", "500.png")));
        Assert.False(PlayerPrefs.HasKey("SAVED_BOARD"));

        // The new score ranks first with its merge count, marked by the leading ">".
        Assert.Contains("listText: > 1. 500 (12 merges)", Play("click UI OnClickContinue"));
        screen = Play("click rankingPopup OnClickClose", "wait 1");
        Assert.Contains("board: READY", screen);
        Assert.Contains("touchScreen", screen);
    }

    [Fact]
    public void AGameOfAHundredMergesAsksForASurvey()
    {
        Start("1|1|1|500|100|0|0234134123123413412312341");

        // The same ending with 100 merges shows the fun question once the game-over wait is done.
        Assert.Contains("havingFunPopup", Play("tap 0 0", "click continuePopup OnClickNo", "wait 7"));
        Assert.Contains("ratePopup", Play("click havingFunPopup OnClickYes"));
        Assert.Contains("tapToContinue", Play("click ratePopup OnClickYes"));
        Assert.Equal(1, PlayerPrefs.GetInt("SURVEY"));
    }

    [Fact]
    public void ASavedGameIsResumedByANewStart()
    {
        Start();
        string screen = Play("click UI OnTouchScreen", "tap 0 0", "tap 4 4");
        // Everything above the item line is the board and score part of the screen.
        string board = screen.Substring(0, screen.IndexOf("itemText"));

        // A second start with no board given must resume the board saved by the taps above.
        Assert.StartsWith(board, Start());
    }

    [Fact]
    public void EscapeAsksBeforeQuitting()
    {
        Start("1|1|1|0|0|2|1");

        Assert.Contains("exitPopup", Play("key Escape"));
        Assert.Contains("board: STABLE", Play("click exitPopup OnClickNo"));
        Assert.True(Scene.Command("key Escape"));
        // Command returns false once the exit is confirmed, while the Escape that opens the popup
        // returns true.
        Assert.False(Scene.Command("click exitPopup OnClickYes"));
    }

    [Fact]
    public void ContactOpensTheHelpPageAndSpaceGivesAnItem()
    {
        Start("1|1|1|0|0|2|1");
        StringWriter output = new StringWriter();
        // The contact page is opened by writing to the console, so standard output is captured
        // here.
        Console.SetOut(output);

        string screen = Play("click UI OnClickContact", "key Space");

        // Standard output is put back with auto-flush so later tests still print.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("OpenURL: http://help.privelio.com/faq/?adid=", output.ToString());
        // Space adds one item to the two held, giving 3.
        Assert.Contains("itemText: 3", screen);
    }

    [Fact]
    public void RankingKeepsTheBestTenInOrder()
    {
        Engine.DataPath = dataPath;
        Assert.Equal(0, Ranking.Add(100, 1));
        Assert.Equal(0, Ranking.Add(300, 3));
        // Add returns the zero-based place: 300 went ahead of 100, and 200 now lands between them
        // at 1.
        Assert.Equal(1, Ranking.Add(200, 2));
        // Equal scores go after the ones already held, so seven 50s fill places 3 to 9.
        Assert.Equal(new[] { 3, 4, 5, 6, 7, 8, 9 }, Enumerable.Range(0, 7).Select(i => Ranking.Add(50, 0)));
        // With ten entries, a score equal to the last one is refused with -1.
        Assert.Equal(-1, Ranking.Add(50, 0));
        // 60 beats the 50s, takes place 3 and pushes the last 50 out.
        Assert.Equal(3, Ranking.Add(60, 0));

        Assert.Equal(new[] { 300, 200, 100, 60, 50, 50, 50, 50, 50, 50 }, Ranking.Entries.Select(e => e.Key));
    }

    [Fact]
    public void TrimCropsTheTransparentBorders()
    {
        Texture2D texture = new Texture2D(4, 3, TextureFormat.RGBA32, false);
        // Default colours are fully transparent, so only the two white pixels count as content.
        Color[] pixels = new Color[12];
        // Pixels run row by row from the bottom, so indices 5 and 6 are columns 1 and 2 of the
        // middle row.
        pixels[5] = pixels[6] = Color.white;
        texture.SetPixels(pixels);

        texture.Trim();

        // Trimming leaves just those two pixels: two wide and one high.
        Assert.Equal(new[] { 2, 1 }, new[] { texture.width, texture.height });
        Assert.Equal(new[] { Color.white, Color.white }, texture.GetPixels());
    }
}
