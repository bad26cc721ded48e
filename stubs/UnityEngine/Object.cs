// Stand-in for the Unity engine's objects: Object, GameObject, components, MonoBehaviour's lifecycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideInInspector = 2 }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type[] Types;

        public RequireComponent(params Type[] types)
        {
            Types = types;
        }
    }

    public class Object
    {
        private static int lastId;
        private readonly int id = ++lastId;
        internal bool destroyed;
        internal bool keep;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        // a destroyed object equals null, as in Unity
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                // The clone keeps the original's name here, while Unity appends "(Clone)".
                GameObject clone = go.Clone(null);
                if (clone.activeInHierarchy)
                {
                    clone.Propagate(true);
                }
                return clone as T;
            }
            return (T)original.Copy();
        }

        public static void Destroy(Object obj)
        {
            // This stub destroys at once, while Unity waits until the end of the current frame.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.Kill();
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                (c as MonoBehaviour)?.Deactivate();
                c.Call("OnDestroy");
            }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            target.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }

        // calls a lifecycle message (Awake, OnEnable, ...) declared anywhere in the object's class chain
        internal void Call(string message)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public static GameObject Find(string name)
        {
            // Only a whole-name match counts here, while Unity also accepts a "/"-separated path
            // through the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in require.Types.Where(t => GetComponent(t) == null))
                {
                    AddComponent(t);
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy)
            {
                (c as MonoBehaviour)?.Activate();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
            {
                Propagate(value);
            }
        }

        public void SendMessage(string methodName)
        {
            // A message that no component handles is dropped silently here, where Unity logs an
            // error by default. Only methods without parameters are found.
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                mb.Call(methodName);
            }
        }

        // runs Awake/OnEnable or OnDisable down the hierarchy when its activity changes
        internal void Propagate(bool active)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                {
                    mb.Activate();
                }
                else
                {
                    mb.Deactivate();
                }
            }
            foreach (Transform child in transform.children.ToList().Where(c => c.gameObject.activeSelf))
            {
                child.gameObject.Propagate(active);
            }
        }

        internal void Kill()
        {
            foreach (Transform child in transform.children.ToList())
            {
                DestroyImmediate(child.gameObject);
            }
            if (activeInHierarchy)
            {
                Propagate(false);
            }
            foreach (Component c in components.ToList())
            {
                // OnDestroy runs here for every component, even ones never awoken, while Unity
                // calls it only on objects that were once active.
                c.Call("OnDestroy");
                c.destroyed = true;
            }
            transform.parentTransform?.children.Remove(transform);
            transform.parentTransform = null;
            Engine.objects.Remove(this);
        }

        // a copy with copies of its components and children, not yet woken
        internal GameObject Clone(Transform parent)
        {
            GameObject go = new GameObject(name) { activeSelf = activeSelf };
            go.components.Clear();
            foreach (Component c in components)
            {
                // Each component is a shallow field copy, so references to other parts of the
                // prefab still point at the originals. Unity redirects such references to the
                // matching parts of the clone.
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb)
                {
                    mb.Fresh();
                }
                if (copy is Transform t)
                {
                    go.transform = t;
                    t.children = new List<Transform>();
                    t.parentTransform = null;
                    t.parent = parent;
                }
                go.components.Add(copy);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(go.transform);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = gameObject.components.OfType<T>().ToList();
            foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                found.AddRange(child.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        (this as MonoBehaviour)?.Activate();
                    }
                    else
                    {
                        (this as MonoBehaviour)?.Deactivate();
                    }
                }
            }
        }

        internal bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        private bool awoken, onEnabled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the coroutine even when the GameObject is inactive, while Unity
            // refuses with an error.
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.RemoveAll(c => c.owner == this);
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            if (enabled && !onEnabled && gameObject.activeInHierarchy)
            {
                onEnabled = true;
                Call("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (onEnabled)
            {
                onEnabled = false;
                // Coroutines stop here also when only enabled is set to false, while Unity stops
                // them only when the GameObject is deactivated or destroyed.
                StopAllCoroutines();
                Call("OnDisable");
            }
        }

        internal void Fresh()
        {
            awoken = onEnabled = started = false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T instance = new T();
            // Only OnEnable is called here, while Unity calls Awake before it.
            instance.Call("OnEnable");
            return instance;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                bool was = gameObject.activeInHierarchy;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                if (was != gameObject.activeInHierarchy)
                {
                    gameObject.Propagate(!was);
                }
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Corners are taken here around position with the pivot at the centre, scaled only by
            // the object's own localScale. Unity derives them from rect, pivot and the full world
            // transform.
            Vector3 half = new Vector3(sizeDelta.x * localScale.x, sizeDelta.y * localScale.y, 0f) * 0.5f;
            fourCornersArray[0] = position - half;
            fourCornersArray[1] = position + new Vector3(-half.x, half.y, 0f);
            fourCornersArray[2] = position + half;
            fourCornersArray[3] = position + new Vector3(half.x, -half.y, 0f);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float waitUntil;
        private Coroutine waitFor;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Waiting { get { return Time.time < waitUntil || (waitFor != null && !waitFor.done); } }

        internal void Advance()
        {
            waitFor = null;
            while (stack.Count > 0)
            {
                IEnumerator routine = stack.Peek();
                if (!routine.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (routine.Current is WaitForSeconds wait)
                {
                    waitUntil = Time.time + wait.seconds - 0.0001f;
                }
                waitFor = routine.Current as Coroutine;
                return;
            }
            done = true;
            Engine.coroutines.Remove(this);
        }
    }
}
