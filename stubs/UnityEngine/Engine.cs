// Stand-in for the Unity engine's player loop and services: frames, Time, Input, Screen, Application, PlayerPrefs, Resources, Debug.
// Engine is the stand-in's own class: the host steps frames with it and sets what a device would give.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static HashSet<KeyCode> released = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static string dataPath = Path.Combine(Path.GetTempPath(), "MergeCity");

        public static bool QuitRequested { get; internal set; }

        public static string DataPath
        {
            get { return dataPath; }
            set
            {
                dataPath = value;
                PlayerPrefs.values = null;
            }
        }

        public static void AddResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        public static void ReleaseKey(KeyCode key)
        {
            released.Add(key);
        }

        // one frame of 1/60 s: Start and Update, then coroutines, then tweens
        public static void Step()
        {
            Time.frameCount++;
            keysUp = released;
            released = new HashSet<KeyCode>();
            foreach (MonoBehaviour mb in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                if (!mb.isActiveAndEnabled || mb.destroyed)
                {
                    continue;
                }
                if (!mb.started)
                {
                    mb.started = true;
                    mb.Call("Start");
                }
                mb.Call("Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && !coroutine.Waiting)
                {
                    coroutine.Advance();
                }
            }
            DOTween.Step(Time.deltaTime);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60f) && !QuitRequested; i++)
            {
                Step();
            }
        }

        // as loading another scene: every object not kept by DontDestroyOnLoad goes
        public static void UnloadScene()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
            {
                Object.Destroy(go);
            }
            DOTween.active.Clear();
            keysUp.Clear();
            released.Clear();
            QuitRequested = false;
        }
    }

    public static class Time
    {
        internal static int frameCount { get; set; }
        /// <summary>
        /// Fixed at 1/60 s in this stub, unlike Unity, where it is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return frameCount / 60f; } }
    }

    public enum KeyCode { Space = 32, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key)
        {
            return Engine.keysUp.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            foreach (UIBehaviour ui in Object.FindObjectsOfType(typeof(UIBehaviour)))
            {
                ui.Call("OnRectTransformDimensionsChange");
            }
        }
    }

    public enum RuntimePlatform { LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>
        /// Always true here, unlike Unity, which gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Only prints the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Only sets the flag that makes Engine.Run stop stepping; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing in this stub; Unity stops the native activity indicator on handheld
        /// devices.
        /// </summary>
        public static void StopActivityIndicator()
        {
        }
    }

    // kept in one file, a key and its value a line with a tab between
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        private static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Text stored by SetString that is not a number makes int.Parse throw here, whereas
            // Unity keeps int and string values apart and gives the default.
            return HasKey(key) ? int.Parse(Values[key]) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return HasKey(key) ? Values[key] : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.resources.TryGetValue(path, out Object asset) ? asset : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        /// <summary>
        /// Frees nothing, unlike Unity, which unloads assets no longer referenced and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
