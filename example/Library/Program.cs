// An example of the framework parts that the game doesn't start: a quest with QuestManager,
// OrientationObserver and SelectableEffectShadow, on the engine stand-in.
using System;
using System.Collections;
using System.IO;
using Alpha;
using PriveLio;
using PriveLio.Quest;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Runs three framework pieces one after another as top-level statements, printing what each
// reports: a quest moved to ACHIEVED and then REWARDED, an orientation listener while the
// resolution flips, and a button shadow before, during and after a simulated press. Saved data
// goes to a new temporary folder, so no earlier run's files are read.
Engine.DataPath = Directory.CreateTempSubdirectory("MergeCityLibrary").FullName;

QuestManager.OnAchievedQuest = Banner;
Wallet.itemChangedCallback += (item, count) => Console.WriteLine("Wallet: {0} x{1}", item.id, count);
FirstMergeQuest quest = new GameObject("quest").AddComponent<FirstMergeQuest>();
quest.State = STATE.ACHIEVED;
// One engine frame runs between the two quest state changes.
Engine.Step();
quest.State = STATE.REWARDED;

OrientationObserver.OnChangedOrientation += (orientation, size) => Console.WriteLine("Orientation: {0} {1}", orientation, size);
Console.WriteLine("Observing from {0}", OrientationObserver.Instance.Orientation);
// Width and height swap, 1280x720 and then 720x1280, so both orientations are passed through.
Screen.SetResolution(1280, 720, true);
Screen.SetResolution(720, 1280, true);

GameObject button = new GameObject("button");
button.AddComponent<Button>().targetGraphic = button.AddComponent<Image>();
Shadow shadow = button.AddComponent<Shadow>();
SelectableEffectShadow effect = button.AddComponent<SelectableEffectShadow>();
Console.WriteLine("Shadow: {0}", shadow.effectDistance);
effect.OnPointerEnter(new PointerEventData(EventSystem.current));
effect.OnPointerDown(new PointerEventData(EventSystem.current));
// Frames run for 0.2 seconds after enter and down, so the printed distance is the pressed one; the
// release below gets the same time.
Engine.Run(0.2f);
Console.WriteLine("Shadow pressed: {0}", shadow.effectDistance);
effect.OnPointerUp(new PointerEventData(EventSystem.current));
Engine.Run(0.2f);
Console.WriteLine("Shadow released: {0}", shadow.effectDistance);

// Assigned to QuestManager.OnAchievedQuest: prints the quest's title and description, then waits
// one second.
static IEnumerator Banner(Quest quest)
{
    Console.WriteLine("Quest achieved: {0} ({1})", quest.Title, quest.Description);
    yield return new WaitForSeconds(1f);
}

/// <summary>
/// A fixed quest in group 0 at index 0 with a reward of 3 of "item"; tracking only prints.
/// </summary>
public class FirstMergeQuest : Quest
{
    public override int GroupIndex { get { return 0; } }
    public override int Index { get { return 0; } }
    public override string ID { get { return "first_merge"; } }
    public override string Title { get { return "First merge"; } }
    public override string Description { get { return "Merge three buildings"; } }
    public override string RewardItemName { get { return "item"; } }
    public override int RewardCount { get { return 3; } }

    public override void BeginTracking()
    {
        Console.WriteLine("Tracking: {0}", Title);
    }

    public override void EndTracking()
    {
        Console.WriteLine("Tracking ended: {0}", Title);
    }
}
