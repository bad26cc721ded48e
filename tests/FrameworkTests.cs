/*
 * Unit tests drive single framework parts through the test engine: the string cipher, the
 * equal-neighbour finder, the seeded random generator, the object pool, quest states, the
 * orientation watcher and the pressed-button shadow. xUnit builds a new instance for each test, so
 * the constructor unloads any scene and points the engine's data folder at a fresh temporary
 * directory before every test. The engine, pool, quest manager and callbacks are static, so tests
 * run one at a time and remove the handlers they add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Alpha;
using PriveLio;
using PriveLio.Quest;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrameworkTests
{
    public FrameworkTests()
    {
        Engine.UnloadScene();
        // A new GUID folder per test keeps files written by one test out of the next.
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "MergeCityTests", Guid.NewGuid().ToString());
    }

    [Fact]
    public void APCryptographyRoundTripsWithItsKey()
    {
        string made = APCryptography.Encrypt("12|1|3");
        Assert.NotEqual("12|1|3", made);
        // Six input characters come back as eight bytes once Base64 is undone, so the output
        // length differs from the input length.
        Assert.Equal(8, Convert.FromBase64String(made).Length);
        Assert.NotEqual(made, APCryptography.Encrypt("12|1|4"));
        Assert.Equal("12|1|3", APCryptography.Decrypt(made));
        // A non-ASCII character survives the round trip, so text encoding on both sides keeps it
        // intact.
        Assert.Equal("Café|1", APCryptography.Decrypt(APCryptography.Encrypt("Café|1")));
    }

    class Node
    {
        public int Value;
    }

    [Fact]
    public void FinderLinksEqualNeighboursAndStopsAtOthersAndTheEdge()
    {
        // Start (0,0) holds 1, its right neighbour 1 links, then the 1 below that links; every
        // remaining neighbour is 2, and the diagonal 1 at the bottom right stays out because only
        // side neighbours count.
        int[,] values = { { 1, 1, 2 }, { 2, 1, 2 }, { 1, 2, 1 } };
        Node[,] grid = new Node[3, 3];
        for (int i = 0; i < 9; i++)
        {
            grid[i / 3, i % 3] = new Node { Value = values[i / 3, i % 3] };
        }
        // X picks the column and Y the row, and anything off the 3x3 board returns null, which
        // Finder has to treat as an edge.
        Func<Point, Node> lookup = p => p.X < 0 || p.Y < 0 || p.X > 2 || p.Y > 2 ? null : grid[p.Y, p.X];

        List<Node> link = Finder.GetLink(new Point(0, 0), lookup, (a, b) => a.Value == b.Value);

        Assert.Equal(new HashSet<Node> { grid[0, 0], grid[0, 1], grid[1, 1] }, new HashSet<Node>(link));
        // The bottom-right 1 has only 2s and off-board nulls beside it, so the link holds just the
        // start cell.
        Assert.Single(Finder.GetLink(new Point(2, 2), lookup, (a, b) => a.Value == b.Value));
    }

    [Fact]
    public void MSRandomGivesTheKnownSequenceOfASeed()
    {
        MSRandom random = new MSRandom(1);
        Assert.Equal(new[] { 41, 18467, 6334 }, new[] { random.Next(), random.Next(), random.Next() });
        // Ranged draws reduce the next raw value by modulo: 26500 % 3 gives 1.
        Assert.Equal(26500 % 3, random.Next(3));
        // With a minimum the range width is 6 - 2 = 4, so 19169 % 4 = 1 plus 2 gives 3.
        Assert.Equal(19169 % 4 + 2, random.Next(2, 6));
    }

    [Fact]
    public void BMPoolGivesAnAbandonedItemAgainAfterTheNextFrame()
    {
        GameObject prefab = new GameObject("ball");
        prefab.AddComponent<BMRecycler>();
        prefab.SetActive(false);
        // The pool loads its prefabs by its prefab folder plus the key, so registering here makes
        // "ball" resolvable.
        Engine.AddResource(BMPool.Instance.prefabPath + "/ball", prefab);

        GameObject first = BMPool.GetItem("ball");
        Assert.True(first.activeSelf && BMPool.IsOccupied(first));
        BMPool.Abandon(first);
        Assert.False(first.activeSelf);
        Assert.Equal(RECYCLE_STATE.ABANDONED, first.GetComponent<BMRecycler>().State);
        GameObject second = BMPool.GetItem("ball");
        // An item abandoned in this frame is not handed out again yet, so a second instance is
        // built.
        Assert.NotSame(first, second);

        Engine.Step();
        // After one frame the abandoned instance is reused instead of building a third one.
        Assert.Same(first, BMPool.GetItem<BMRecycler>("ball").gameObject);
        // Both instances are in use, listed in the order they were first taken.
        Assert.Equal(new List<GameObject> { first, second }, BMPool.GetUsingItems("ball"));

        Engine.AddResource(BMPool.Instance.prefabPath + "/crate", prefab);
        BMPool.WarmUpItem("crate", 3);
        // Warmed-up instances wait in the pool without counting as in use.
        Assert.Empty(BMPool.GetUsingItems("crate"));
        // Instance names join the key and a zero-based count.
        Assert.Equal("crate_0", BMPool.GetItem("crate").name);

        GameObject parent = new GameObject("parent");
        BMPool.Clear();
        BMPool.GetItem("ball", parent.transform);
        UnityEngine.Object.Destroy(parent);
        // The pooled ball was destroyed with its parent, yet the pool still returns an active
        // ball.
        Assert.True(BMPool.GetItem("ball").activeSelf);

        GameObject coin = new GameObject("coin");
        coin.AddComponent<BMRecycler>();
        BMPool.Instance.prefabs = new[] { coin };
        BMPool.Clear();
        // Clear registers the prefabs in the pool's own array under their object names.
        Assert.True(BMPool.Contains("coin"));
        BMPool.Instance.prefabs = null;
        // Setting the array back to null before clearing keeps the coin entry from reaching later
        // tests.
        BMPool.Clear();
    }

    /// <summary>
    /// Counts tracking starts and stops so the test can see when the manager calls them.
    /// </summary>
    class TestQuest : Quest
    {
        public int tracking;
        public override int GroupIndex { get { return 0; } }
        public override int Index { get { return 0; } }
        public override string Title { get { return "First merge"; } }
        public override string Description { get { return "Merge three buildings"; } }
        public override string RewardItemName { get { return "item"; } }
        public override int RewardCount { get { return 3; } }
        public override string ID { get { return "first_merge"; } }
        public override void BeginTracking() { tracking++; }
        public override void EndTracking() { tracking--; }
    }

    [Fact]
    public void QuestGoesForwardOnlyShowsItsBannerAndGainsItsReward()
    {
        List<string> shown = new List<string>();
        // The banner coroutine records the title before its first yield, so the list shows each
        // time the achieved callback started it.
        QuestManager.OnAchievedQuest = q => Banner(q, shown);
        int gained = 0;
        // Only counts for the "item" entry are kept; other wallet changes leave the value alone.
        Action<InventoryItem, int> onGain = (item, count) => gained = item.id == "item" ? count : gained;
        Wallet.itemChangedCallback += onGain;

        // Adding the component is enough to register the quest and start its tracking.
        TestQuest quest = new GameObject("quest").AddComponent<TestQuest>();
        Assert.Same(quest, QuestManager.GetQuestWithID("first_merge"));
        Assert.Equal(1, quest.tracking);

        quest.State = STATE.ACHIEVED;
        Assert.Equal(0, quest.tracking);
        Assert.Equal(1, QuestManager.AchievedCount);
        Assert.Equal(new[] { "First merge" }, shown);
        quest.State = STATE.ING;
        // A state earlier than the current one is ignored, so the quest stays achieved.
        Assert.Equal(STATE.ACHIEVED, quest.State);

        quest.State = STATE.REWARDED;
        Assert.Equal(1, QuestManager.RewardedCount);
        // Rewarding hands the quest's RewardCount of 3 to the wallet for its reward item.
        Assert.Equal(3, gained);
        Wallet.itemChangedCallback -= onGain;

        QuestManager.Unregister(quest);
        Assert.DoesNotContain(quest, QuestManager.Quests);
    }

    static IEnumerator Banner(Quest quest, List<string> shown)
    {
        shown.Add(quest.Title);
        yield return null;
    }

    [Fact]
    public void OrientationObserverRaisesATurnToLandscapeOnce()
    {
        Screen.SetResolution(720, 1280, true);
        Assert.Equal(OrientationObserver.ORIENTATION.Portrait, OrientationObserver.Instance.Orientation);
        List<OrientationObserver.ORIENTATION> seen = new List<OrientationObserver.ORIENTATION>();
        Action<OrientationObserver.ORIENTATION, Vector2> onChange = (o, size) => seen.Add(o);
        OrientationObserver.OnChangedOrientation += onChange;

        // Two landscape sizes in a row raise one Landscape event; returning to 720x1280 raises one
        // Portrait event.
        Screen.SetResolution(1280, 720, true);
        Screen.SetResolution(1920, 1080, true);
        Screen.SetResolution(720, 1280, true);
        OrientationObserver.OnChangedOrientation -= onChange;

        Assert.Equal(new[] { OrientationObserver.ORIENTATION.Landscape, OrientationObserver.ORIENTATION.Portrait }, seen);
    }

    [Fact]
    public void SelectableEffectShadowSinksOnPressAndComesBackOnRelease()
    {
        GameObject go = new GameObject("button");
        go.AddComponent<Button>().targetGraphic = go.AddComponent<Image>();
        GameObject child = new GameObject("shadow");
        child.transform.parent = go.transform;
        // The shadow sits on a child, so the effect on the button has to find it below itself.
        Shadow shadow = child.AddComponent<Shadow>();
        shadow.effectDistance = new Vector2(4f, -4f);
        SelectableEffectShadow effect = go.AddComponent<SelectableEffectShadow>();

        effect.OnPointerEnter(new PointerEventData(EventSystem.current));
        effect.OnPointerDown(new PointerEventData(EventSystem.current));
        Engine.Step();
        // One frame after the press the offset is only part way to zero, so it moves over time
        // instead of jumping.
        Assert.True(shadow.effectDistance.x > 0f && shadow.effectDistance.x < 4f);
        Engine.Run(0.2f);
        Assert.Equal(Vector2.zero, shadow.effectDistance);

        effect.OnPointerUp(new PointerEventData(EventSystem.current));
        Engine.Run(0.2f);
        // Release brings back the offset the shadow had before the press.
        Assert.Equal(new Vector2(4f, -4f), shadow.effectDistance);
    }
}
