// The host's part for Merge City: builds the scene that the Unity editor would hold, runs frames,
// takes typed commands and prints the screen. Saved data lives in the folder named on the command line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alpha;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// With no folder argument, saved data goes to MergeCitySave; the UIManager that Load returns is
// not needed here.
Scene.Load(args.Length > 0 ? args[0] : "MergeCitySave");
Console.WriteLine(Scene.Screen());
string line;
// QuitRequested is checked before ReadLine, so no further line is read after a quit. The loop also
// ends at end of input, where ReadLine gives null, or when Command returns false. The screen is
// printed again only after a command that keeps the game going.
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && Scene.Command(line))
{
    Console.WriteLine(Scene.Screen());
}
// Runs once after the loop, however it ended, so prefs changed in the last frames are written.
PlayerPrefs.Save();

public static class Scene
{
    private static UIManager manager;
    private static Board board;
    /// <summary>
    /// Objects that Fill hid because they start closed; Screen lists those active at the time.
    /// </summary>
    private static readonly List<GameObject> overlays = new List<GameObject>();

    // the scene as the editor holds it: a camera, the UI object with each [SerializeField] field filled, the pool's assets
    public static UIManager Load(string dataPath)
    {
        // On a second Load in the same process the setting is already registered, so the pool
        // setting and tile prefab are made only once. The prefab stays inactive and marked to
        // survive scene unloads.
        if (Resources.Load("BMPoolSetting") == null)
        {
            BMPool setting = ScriptableObject.CreateInstance<BMPool>();
            setting.prefabPath = "Prefabs";
            Engine.AddResource("BMPoolSetting", setting);
            GameObject tile = new GameObject("tile");
            tile.AddComponent<Tile>();
            tile.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(tile);
            Engine.AddResource(BMPool.Instance.prefabPath + "/tile", tile);
        }
        BMPool.Clear();
        Engine.UnloadScene();
        Engine.DataPath = dataPath;
        overlays.Clear();

        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        GameObject ui = new GameObject("UI");
        // The UI stays inactive while Fill sets its fields, so UIManager's Awake and OnEnable run
        // only at SetActive(true) below, with every serialized field already filled.
        ui.SetActive(false);
        manager = ui.AddComponent<UIManager>();
        ui.GetComponent<Canvas>().worldCamera = camera;
        ui.GetComponent<CanvasScaler>().referenceResolution = new Vector2(720f, 1280f);
        Fill(manager);
        ui.SetActive(true);
        // Looked up only after activation, because FindObjectOfType skips objects that are not
        // active in the hierarchy.
        board = UnityEngine.Object.FindObjectOfType<Board>();
        Engine.Run(1f);
        return manager;
    }

    private static void Fill(Component owner)
    {
        // Reflection gives only private instance fields declared on the owner's own type, not
        // private fields of its base classes. Of these, only fields marked [SerializeField] are
        // filled.
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
        {
            GameObject go = new GameObject(field.Name);
            go.transform.parent = owner.transform;
            Type type = field.FieldType;
            // A GameObject field gets the new child itself and a RectTransform field gets its
            // transform; any other type is added as a component. For example, a Text field named
            // score becomes a child "score" that carries a Text.
            object value = type == typeof(GameObject) ? go : type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
            // Plain GameObjects, types ending in "Popup", TouchScreen and HelpMessage start
            // hidden, so the screen opens with no overlay showing.
            if (type == typeof(GameObject) || type.Name.EndsWith("Popup") || type == typeof(TouchScreen) || type == typeof(HelpMessage))
            {
                go.SetActive(false);
                overlays.Add(go);
            }
            field.SetValue(owner, value);
            if (value is MonoBehaviour behaviour)
            {
                // Fills a created behaviour's own serialized fields, with their objects placed
                // under it.
                Fill(behaviour);
            }
        }
    }

    // a typed command, then 1 s of frames; false when the player quits
    public static bool Command(string line)
    {
        // Empty entries are dropped, so extra spaces do not matter. A blank line gives null,
        // matches no case and only runs the frames.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap":
                // "tap x y" picks the cell whose Point matches. Bad numbers or a missing cell
                // leave cell null, so nothing is clicked.
                Cell cell = words.Length > 2 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y) ? board.GetComponentsInChildren<Cell>().FirstOrDefault(c => c.Point.X == x && c.Point.Y == y) : null;
                if (cell != null)
                {
                    ((IPointerClickHandler)cell).OnPointerClick(new PointerEventData(EventSystem.current));
                }
                break;
            case "click":
                // "click name method" sends the method to the first active object with that exact
                // name.
                GameObject target = words.Length > 2 ? GameObject.Find(words[1]) : null;
                if (target != null)
                {
                    target.SendMessage(words[2]);
                }
                break;
            case "key":
                // ElementAtOrDefault gives null when the word is missing, and TryParse then fails,
                // so no key is released.
                if (Enum.TryParse(words.ElementAtOrDefault(1), out KeyCode key))
                {
                    Engine.ReleaseKey(key);
                }
                break;
            case "wait":
                if (float.TryParse(words.ElementAtOrDefault(1), out float seconds))
                {
                    // These frames come on top of the one second that follows every command.
                    Engine.Run(seconds);
                }
                break;
            case "quit":
                // Leaves at once, without running frames.
                return false;
        }
        // Runs after every other command, unknown ones included.
        Engine.Run(1f);
        return !Engine.QuitRequested;
    }

    // the board (row 0 on top) with the next piece, every active Text, the popups and overlays that are open
    public static string Screen()
    {
        List<string> lines = new List<string> { string.Format("board: {0}, next: {1}", board.State, board.Next) };
        Cell[] cells = board.GetComponentsInChildren<Cell>();
        // Grouping by Y in ascending order puts row 0 first. Each row is sorted by X and shows "."
        // for an empty cell, as in "  . A B".
        foreach (IGrouping<int, Cell> row in cells.GroupBy(c => c.Point.Y).OrderBy(g => g.Key))
        {
            lines.Add("  " + string.Join(" ", row.OrderBy(c => c.Point.X).Select(c => c.Type == Tile.TYPE.NONE ? "." : c.Type.ToString())));
        }
        foreach (Text text in manager.GetComponentsInChildren<Text>().Where(t => t.text.Length > 0))
        {
            // Prefixes the parent's name unless the Text sits directly under the UI object.
            string name = text.transform.parent == manager.transform ? text.name : text.transform.parent.name + "/" + text.name;
            lines.Add(name + ": " + text.text);
        }
        // activeInHierarchy is used, so an overlay that is itself active but has a hidden parent
        // does not count as open.
        lines.Add("open: " + string.Join(", ", overlays.Where(o => o.activeInHierarchy).Select(o => o.name)));
        return string.Join(Environment.NewLine, lines);
    }
}
