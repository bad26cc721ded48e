/*
 * Tests the board's merging, game over, saving and tutorial on a 5x5 board without any UI. xUnit
 * builds a new instance for each test, so the constructor clears the pool and the scene and gives
 * every test its own data folder. It registers an inactive tile prefab, wires the tutorial Text
 * into Board's private field by reflection, then activates the board. Every board event appends a
 * string to log. Each test sets cells with Deserialize, taps cells as pointer clicks, and compares
 * the grid string, the log, the score and the state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BoardTests
{
    private readonly Board board;
    private readonly Text text;
    private readonly List<string> log = new List<string>();

    public BoardTests()
    {
        BMPool.Clear();
        Engine.UnloadScene();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "MergeCityTests", Guid.NewGuid().ToString());
        GameObject prefab = new GameObject("tile");
        prefab.AddComponent<Tile>();
        prefab.SetActive(false);
        Engine.AddResource(BMPool.Instance.prefabPath + "/tile", prefab);

        GameObject go = new GameObject("board");
        // The board stays inactive until tutorialText is set, so any Awake or OnEnable that Board
        // declares runs only at SetActive(true) and sees that field.
        go.SetActive(false);
        board = go.AddComponent<Board>();
        text = new GameObject("tutorialText").AddComponent<Text>();
        text.transform.parent = go.transform;
        typeof(Board).GetField("tutorialText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(board, text);
        go.SetActive(true);
        board.onChangeState += s => log.Add(s.ToString());
        board.onClickSingleCell += c => log.Add("single " + c.gameObject.name);
        board.onClickLinkedE += c => log.Add("linkedE " + c.gameObject.name);
        board.onUpgradeCell += c => log.Add(c.Type + " " + c.gameObject.name);
        board.onChangeTutorialStep += s => log.Add("step " + s);
        board.onFinishTutorial += () => log.Add("finish");
        board.CreateBoard(new Vector2(500, 500), new Alpha.Size(5, 5));
    }

    private static Cell At(int x, int y)
    {
        // GameObject.Find matches the exact name among active objects, so only an active "Cell x
        // y" is found.
        return GameObject.Find(string.Format("Cell {0} {1}", x, y)).GetComponent<Cell>();
    }

    private static void Tap(int x, int y)
    {
        ((IPointerClickHandler)At(x, y)).OnPointerClick(new PointerEventData(EventSystem.current));
    }

    private static string Grid()
    {
        string grid = string.Empty;
        for (int i = 0; i < 25; i++)
        {
            // The index runs row by row: i = 7 gives x = 2, y = 1. Substring(0, 5) is therefore
            // row 0 and Substring(10, 5) is row 2.
            grid += (int)At(i % 5, i / 5).Type;
        }
        return grid;
    }

    private void Lay(string cells, int items)
    {
        // Cell strings shorter than 25 are padded with empty '0' cells. The log is cleared so that
        // events raised by the load itself are not asserted.
        board.Deserialize("7|7|1|0|0|" + items + "|" + cells.PadRight(25, '0'));
        log.Clear();
    }

    [Fact]
    public void ThreeInALinkMergeOnThePlacedCellAndTheChainGoesOn()
    {
        // Saved first to get a baseline, so the test checks only that one more C was recorded.
        BuildingRecord.Save(false);
        int madeC = PlayerPrefs.GetInt("BUILDING_C");
        board.onMerge += () =>
        {
            log.Add("merged");
            return false;
        };
        Lay("11022", 2);

        Tap(2, 0);

        Assert.Equal("00300", Grid().Substring(0, 5));
        // The placed cell joins the 1s beside it into a B, which then links with the two 2s into a
        // C on the same cell; the row ends as "00300".
        Assert.Equal(new[] { "DROP", "MERGE", "B Cell 2 0", "MERGE", "C Cell 2 0", "merged", "STABLE" }, log);
        Assert.Equal(150, board.Score);
        Assert.Equal(2, board.MergeCount);
        BuildingRecord.Save(false);
        Assert.Equal(madeC + 1, PlayerPrefs.GetInt("BUILDING_C"));
    }

    [Fact]
    public void AMergeAnsweredTrueDropsOneMorePiece()
    {
        board.onMerge += () => true;
        Lay("11", 2);

        Tap(2, 0);

        // The "11" and the placed piece merge into one cell. Answering true then drops one more
        // piece, which leaves two non-empty cells.
        Assert.Equal(2, Grid().Replace("0", "").Length);
        Assert.Equal(Board.STATE.STABLE, board.State);
    }

    [Fact]
    public void ALinkedEAsksToMergeIntoFAndALoneBuildingToBeDestroyed()
    {
        // Three 5s (E) lie across the top row and a lone 5 sits at (4, 4), the last of the 25
        // cells.
        Lay("555".PadRight(24, '0') + "5", 2);
        Assert.True(board.HasLinkedBuildingE);

        Tap(4, 4);
        // A tap only raises an event here, so the test does what the UI would do by calling
        // DestroyCell and Merge itself.
        board.DestroyCell(At(4, 4));
        Tap(0, 0);
        board.Merge(At(0, 0));

        Assert.Equal(new[] { "single Cell 4 4", "linkedE Cell 0 0", "MERGE", "F Cell 0 0", "STABLE" }, log);
        Assert.Equal("6".PadRight(25, '0'), Grid());
        Assert.Equal(180, board.Score);
        Assert.False(board.HasLinkedBuildingE);
    }

    [Fact]
    public void AFullBoardIsOverOnlyWithoutItemsAndContinueGoesOn()
    {
        // Only (0, 0) is empty, and filling it forms no link. With one item the board stays
        // STABLE; with none it reaches GAMEOVER until Continue.
        string full = "0234134123123413412312341";
        Lay(full, 1);
        Tap(0, 0);
        Assert.Equal(Board.STATE.STABLE, board.State);
        Assert.Equal(0, board.LinkCount);

        Lay(full, 0);
        Tap(0, 0);
        Assert.Equal(Board.STATE.GAMEOVER, board.State);
        board.Continue();
        Assert.Equal(Board.STATE.STABLE, board.State);
    }

    [Fact]
    public void OpenStartsAGameAndASavedBoardComesBackTheSame()
    {
        board.Open(board.StartGame);
        Assert.Equal(Board.STATE.OPEN, board.State);
        // Opening takes frames, so the state stays OPEN until one second has run.
        Engine.Run(1f);
        Assert.Equal(Board.STATE.STABLE, board.State);
        Assert.Equal(1f, board.transform.localScale.x);

        Lay("110000000000000000000005", 3);
        Tap(2, 0);
        Tap(0, 4);
        string saved = board.Serialize(), grid = Grid();
        // The grid must be empty after Clear, so the matching grid afterwards can only come from
        // Deserialize.
        board.Clear();
        Assert.Equal(new string('0', 25), Grid());

        board.Deserialize(saved);

        Assert.Equal(saved, board.Serialize());
        Assert.Equal(grid, Grid());
        Assert.Equal(new[] { 60, 1, 3 }, new[] { board.Score, board.MergeCount, board.ItemCount });
    }

    [Fact]
    public void TheTutorialPlacesThenMergesThenEnds()
    {
        board.StartTutorial();
        Assert.True(text.gameObject.activeSelf);

        Tap(0, 0);
        Tap(2, 2);
        Tap(1, 2);
        Tap(3, 2);

        // A tap away from the guided cell adds nothing to the log. (2, 2) places, (1, 2) drops,
        // and (3, 2) completes the merge into B, which ends the tutorial.
        Assert.Equal(new[] { "INITIALIZED", "OPEN", "step PLACE", "STABLE", "DROP", "step MERGE", "STABLE", "DROP", "MERGE", "B Cell 3 2", "finish", "STABLE" }, log);
        Assert.Equal("00020", Grid().Substring(10, 5));
        Assert.False(board.IsTutorialMode || text.gameObject.activeSelf);
    }
}
