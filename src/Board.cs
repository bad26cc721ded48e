/*
 * Runs the merge grid: CreateBoard makes the cells once, then StartGame, StartTutorial or
 * Deserialize set the generator, the next tile and STABLE. A tap on an empty cell in STABLE places
 * the next tile, and Place upgrades that cell while three or more linked tiles of its type lie
 * there and the type is below E. After each merge pass AfterMerge may drop a random tile, and
 * EndTurn picks GAMEOVER or STABLE. Every State change raises onChangeState, and tiles enter and
 * leave cells only through Put.
 */
using System;
using System.Collections.Generic;
using Alpha;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
    public enum STATE
    {
        INITIALIZED,
        READY,
        OPEN,
        STABLE,
        PAUSE,
        DROP,
        MERGE,
        GAMEOVER,
        CLOSE,
    }

    private const string PlaceMessage = "Tap the empty cell left of the building.";
    private const string MergeMessage = "Now the cell on its right: three alike merge.";

    [SerializeField]
    private Text tutorialText;

    /// <summary>
    /// Row-major grid: the cell at (x, y) sits at index y * width + x, so on a width-5 board (2, 1)
    /// is index 7.
    /// </summary>
    private Cell[] cells;
    private int width;
    private MSRandom random;
    private Cell focusedCell;
    /// <summary>
    /// In tutorial mode Tap ignores every cell but this one; SetStep moves it.
    /// </summary>
    private Cell markedCell;
    private TutorialStep step;
    private STATE state;

    public event Action<STATE> onChangeState;
    public event Action<Cell> onClickSingleCell;
    public event Action<Cell> onClickLinkedE;
    /// <summary>
    /// Asked once per merge pass; true lets a random tile drop onto an empty cell. With several
    /// handlers only the last answer counts, and with none no tile drops.
    /// </summary>
    public event Func<bool> onMerge;
    public event Action<Cell> onUpgradeCell;
    public event Action onResume;
    public event Action<TutorialStep> onChangeTutorialStep;
    public event Action onFinishTutorial;
    public event Action<int> onChangeItemCount;

    /// <summary>
    /// Every assignment raises onChangeState, even when the value is unchanged.
    /// </summary>
    public STATE State
    {
        get { return state; }
        private set
        {
            state = value;
            onChangeState?.Invoke(value);
        }
    }

    public int ItemCount { get; private set; }

    public int MergeCount { get; private set; }

    public int Score { get; private set; }

    public bool IsTutorialMode { get; private set; }

    public long StartSeed { get; private set; }

    public Tile.TYPE Next { get; private set; }

    /// <summary>
    /// Counts groups of two or more linked tiles. Each cell's whole group goes into seen, so a
    /// group is counted once, from its first cell in index order; a pair or a trio counts 1, a lone
    /// tile 0.
    /// </summary>
    public int LinkCount
    {
        get
        {
            int count = 0;
            HashSet<Cell> seen = new HashSet<Cell>();
            foreach (Cell cell in cells)
            {
                if (cell.Type != Tile.TYPE.NONE && seen.Add(cell))
                {
                    List<Cell> link = GetLink(cell);
                    seen.UnionWith(link);
                    count += link.Count >= 2 ? 1 : 0;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// True when any E tile sits in a group of three or more, the test Tap uses for onClickLinkedE;
    /// EndTurn keeps the game going while it holds.
    /// </summary>
    public bool HasLinkedBuildingE
    {
        get { return Array.Exists(cells, c => c.Type == Tile.TYPE.E && GetLink(c).Count >= 3); }
    }

    public void CreateBoard(Vector2 size, Alpha.Size count)
    {
        // Cells are laid out from the top-left around the board's centre: for size 500x500 and 5x5
        // cells each is 100x100 and cell (0, 0) sits at (-200, 200).
        Vector2 cellSize = new Vector2(size.x / count.Width, size.y / count.Height);
        width = count.Width;
        cells = new Cell[count.Width * count.Height];
        for (int i = 0; i < cells.Length; i++)
        {
            int x = i % width, y = i / width;
            GameObject go = new GameObject(string.Format("Cell {0} {1}", x, y));
            go.transform.parent = transform;
            RectTransform rt = (RectTransform)go.transform;
            rt.sizeDelta = cellSize;
            rt.anchoredPosition = new Vector2((x + 0.5f) * cellSize.x - size.x * 0.5f, size.y * 0.5f - (y + 0.5f) * cellSize.y);
            cells[i] = go.AddComponent<Cell>();
            cells[i].Point = new Point(x, y);
            cells[i].Board = this;
        }
        // Width scale 0 keeps the board collapsed until Open tweens it to 1.
        transform.localScale = new Vector3(0f, 1f, 1f);
        ShowTutorialText(null);
        ItemCount = 2;
        State = STATE.INITIALIZED;
    }

    public void Open(Action onComplete)
    {
        Scale(STATE.OPEN, 1f, onComplete);
    }

    public void Close(Action onComplete)
    {
        Scale(STATE.CLOSE, 0f, onComplete);
    }

    public void StartGame()
    {
        // Cells are left as they are; only the generator, its start seed and the next tile are
        // new.
        random = new MSRandom();
        StartSeed = random.Seed;
        Next = Draw();
        State = STATE.STABLE;
    }

    /// <summary>
    /// Puts an A in the middle cell and makes the next tile A, so the taps on the marked cells left
    /// and then right of it set up the three A the tutorial text asks to merge.
    /// </summary>
    public void StartTutorial()
    {
        ResetBoard();
        IsTutorialMode = true;
        random = new MSRandom();
        StartSeed = random.Seed;
        Next = Tile.TYPE.A;
        Put(cells[cells.Length / 2], Tile.TYPE.A);
        Open(null);
        SetStep(TutorialStep.PLACE);
        State = STATE.STABLE;
    }

    public void Pause()
    {
        State = STATE.PAUSE;
    }

    public void Resume()
    {
        State = STATE.STABLE;
        onResume?.Invoke();
    }

    public void Continue()
    {
        if (State == STATE.GAMEOVER)
        {
            State = STATE.STABLE;
        }
    }

    public void Clear()
    {
        ResetBoard();
        State = STATE.READY;
    }

    /// <summary>
    /// Pausing makes Tap ignore all cells until the state is STABLE again; Defocus hands the cell
    /// back once and does not resume.
    /// </summary>
    public void FocusCell(Cell cell)
    {
        focusedCell = cell;
        State = STATE.PAUSE;
    }

    public Cell Defocus()
    {
        Cell cell = focusedCell;
        focusedCell = null;
        return cell;
    }

    public void DestroyCell(Cell cell)
    {
        Put(cell, Tile.TYPE.NONE);
    }

    /// <summary>
    /// Landmark merge: only an E tile in a group of three or more goes on, and Upgrade turns it
    /// into F, the one path past E since Place stops at E.
    /// </summary>
    public void Merge(Cell cell)
    {
        List<Cell> link = GetLink(cell);
        if (cell.Type != Tile.TYPE.E || link.Count < 3)
        {
            return;
        }

        Upgrade(cell, link);
        AfterMerge();
        EndTurn();
    }

    /// <summary>
    /// onChangeItemCount gets the change, not the new total; a negative amount spends items.
    /// </summary>
    public void IncreaseItem(int amount)
    {
        ItemCount += amount;
        onChangeItemCount?.Invoke(amount);
    }

    public string Serialize()
    {
        // One digit per cell in index order, which works because TYPE values run 0 to 6; cells A,
        // NONE, C give "103". The whole text reads seed|startSeed|next|score|merges|items|cells.
        string text = string.Concat(Array.ConvertAll(cells, c => (int)c.Type));
        return string.Join("|", random.Seed, StartSeed, (int)Next, Score, MergeCount, ItemCount, text);
    }

    public void Deserialize(string text)
    {
        // Expects the layout Serialize writes and a board already built by CreateBoard; a cell
        // string shorter than the board leaves the remaining cells unchanged, and a malformed
        // number throws from Parse.
        string[] chunk = text.Split('|');
        random = new MSRandom(long.Parse(chunk[0]));
        StartSeed = long.Parse(chunk[1]);
        Next = (Tile.TYPE)int.Parse(chunk[2]);
        Score = int.Parse(chunk[3]);
        MergeCount = int.Parse(chunk[4]);
        ItemCount = int.Parse(chunk[5]);
        for (int i = 0; i < chunk[6].Length; i++)
        {
            Put(cells[i], (Tile.TYPE)(chunk[6][i] - '0'));
        }
        Open(null);
        State = STATE.STABLE;
    }

    internal void Tap(Cell cell)
    {
        if (State != STATE.STABLE || (IsTutorialMode && cell != markedCell))
        {
            return;
        }

        if (cell.Type == Tile.TYPE.NONE)
        {
            // The shown Next is placed before a new one is drawn.
            Place(cell, Next);
            Next = Draw();
            // After the PLACE tap the next tile is forced back to A and the step moves to MERGE;
            // the MERGE tap ends the tutorial, and since StartGame sets STABLE itself, EndTurn is
            // skipped.
            if (IsTutorialMode && step == TutorialStep.PLACE)
            {
                Next = Tile.TYPE.A;
                SetStep(TutorialStep.MERGE);
            }
            else if (IsTutorialMode)
            {
                IsTutorialMode = false;
                ShowTutorialText(null);
                onFinishTutorial?.Invoke();
                StartGame();
                return;
            }
            EndTurn();
        }
        else if (cell.Type == Tile.TYPE.E && GetLink(cell).Count >= 3)
        {
            onClickLinkedE?.Invoke(cell);
        }
        else
        {
            onClickSingleCell?.Invoke(cell);
        }
    }

    private void Place(Cell cell, Tile.TYPE type)
    {
        // The loop re-links the cell after each upgrade, so three A making a B chain into a C when
        // two B already touch it; it stops once the type reaches E.
        State = STATE.DROP;
        Put(cell, type);
        bool merged = false;
        for (List<Cell> link = GetLink(cell); cell.Type < Tile.TYPE.E && link.Count >= 3; link = GetLink(cell))
        {
            Upgrade(cell, link);
            merged = true;
        }

        // AfterMerge runs once per placement, after all chained upgrades.
        if (merged)
        {
            AfterMerge();
        }
    }

    private void Upgrade(Cell cell, List<Cell> link)
    {
        State = STATE.MERGE;
        foreach (Cell other in link)
        {
            if (other != cell)
            {
                Put(other, Tile.TYPE.NONE);
            }
        }
        Put(cell, cell.Type + 1);
        MergeCount++;
        // cell.Type is already the new type: three A upgraded to B score 10 * 3 * 2 = 60.
        Score += 10 * link.Count * (int)cell.Type;
        BuildingRecord.Add(cell.Type);
        onUpgradeCell?.Invoke(cell);
    }

    private void AfterMerge()
    {
        // Empty cells are collected before onMerge is asked; the drop goes through Place, so it
        // can merge and drop again in turn.
        Cell[] empty = Array.FindAll(cells, c => c.Type == Tile.TYPE.NONE);
        if (onMerge != null && onMerge() && empty.Length > 0)
        {
            Place(empty[random.Next(empty.Length)], Draw());
        }
    }

    private void EndTurn()
    {
        // Game over needs all three: no empty cell, no items left, and no E group that could still
        // merge.
        if (!Array.Exists(cells, c => c.Type == Tile.TYPE.NONE) && ItemCount <= 0 && !HasLinkedBuildingE)
        {
            State = STATE.GAMEOVER;
        }
        else
        {
            State = STATE.STABLE;
        }
    }

    private void SetStep(TutorialStep tutorialStep)
    {
        step = tutorialStep;
        // The marked cell is the middle index's neighbour: on a 5x5 board the middle is 12, so
        // PLACE marks 11 and MERGE marks 13.
        markedCell = cells[cells.Length / 2 + (step == TutorialStep.PLACE ? -1 : 1)];
        ShowTutorialText(step == TutorialStep.PLACE ? PlaceMessage : MergeMessage);
        onChangeTutorialStep?.Invoke(step);
    }

    private void Scale(STATE newState, float x, Action onComplete)
    {
        State = newState;
        // State is set as the tween starts and stays so; onComplete runs only when the half-second
        // scale ends.
        transform.DOScaleX(x, 0.5f).OnComplete(() =>
        {
            onComplete?.Invoke();
        });
    }

    private void ShowTutorialText(string text)
    {
        // Null hides the text; any string, even an empty one, shows it.
        tutorialText.text = text ?? string.Empty;
        tutorialText.gameObject.SetActive(text != null);
    }

    /// <summary>
    /// Clears tiles and counters only; State, tutorial mode, the generator and Next stay as they
    /// were.
    /// </summary>
    private void ResetBoard()
    {
        foreach (Cell cell in cells)
        {
            Put(cell, Tile.TYPE.NONE);
        }
        focusedCell = null;
        Score = 0;
        MergeCount = 0;
        ItemCount = 2;
    }

    private void Put(Cell cell, Tile.TYPE type)
    {
        // NONE returns any tile to BMPool, a type on an empty cell takes one from the pool, and a
        // type on a filled cell only retypes its tile.
        if (type == Tile.TYPE.NONE && cell.Tile != null)
        {
            BMPool.Abandon(cell.Tile.gameObject);
            cell.Tile = null;
        }
        else if (type != Tile.TYPE.NONE)
        {
            if (cell.Tile == null)
            {
                cell.Tile = BMPool.GetItem<Tile>("tile", cell.transform);
            }
            cell.Tile.Type = type;
        }
    }

    private Tile.TYPE Draw()
    {
        // random.Next(3) + 1 maps 0, 1, 2 to A, B, C.
        return (Tile.TYPE)(random.Next(3) + 1);
    }

    private List<Cell> GetLink(Cell cell)
    {
        // Off-grid points give null: negative coordinates, x past the width, or an index past the
        // last cell, which bounds the bottom row.
        Func<Point, Cell> lookup = p => p.X < 0 || p.Y < 0 || p.X >= width || p.Y * width + p.X >= cells.Length ? null : cells[p.Y * width + p.X];
        return Finder.GetLink(cell.Point, lookup, (a, b) => a.Type == b.Type);
    }
}
