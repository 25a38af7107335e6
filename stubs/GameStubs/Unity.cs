// Stand-in for the Unity engine (UnityEngine), not the engine: its object model, maths, time, cursor,
// screen, keys and random numbers, as far as the plug-in and the example's host loop call them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, == is not overloaded here, so a destroyed object never compares equal to null.
    /// </summary>
    public class Object
    {
        private static readonly List<Object> Live = new List<Object>();

        public Object()
        {
            Live.Add(this);
        }

        public virtual string name { get; set; }

        internal static T[] LiveObjects<T>()
        {
            return Live.OfType<T>().ToArray();
        }

        /// <summary>Runs OnDestroy on the object's components (and its children's), and forgets them.</summary>
        public static void Destroy(Object obj)
        {
            // Unity waits for the end of the frame to destroy; this stub destroys and runs
            // OnDestroy at once.
            GameObject go = obj as GameObject;
            if (go != null)
            {
                for (int i = go.transform.childCount - 1; i >= 0; i--) Destroy(go.transform.GetChild(i).gameObject);
                go.transform.SetParent(null);
                foreach (Component c in go.Components.ToArray()) Destroy(c);
            }
            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.Components.Remove(component);
                component.Send("OnDestroy");
            }
            Live.Remove(obj);
        }

        /// <summary>Copies the original's GameObject with its components, runs their Awake and returns the copy of the original.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            Component source = (Component)(Object)original;
            GameObject copy = new GameObject(source.gameObject.name + "(Clone)");
            T result = null;
            // Unlike Unity, children are not copied, and the clones' fields that pointed at the
            // original's components still point there.
            foreach (Component c in source.gameObject.Components)
            {
                if (c is Transform) continue;
                Component clone = (Component)c.MemberwiseClone();
                Live.Add(clone);
                clone.gameObject = copy;
                copy.Components.Add(clone);
                if (c == source) result = (T)(Object)clone;
            }
            foreach (Component c in copy.Components.ToArray()) c.Send("Awake");
            return result;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private string _name;

        public GameObject(string name) : this(name, new Type[0]) { }

        /// <summary>A Transform type among the components (RectTransform) becomes the object's transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            _name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)AddComponent(transformType);
            foreach (Type t in components) if (t != transformType) AddComponent(t);
        }

        public override string name { get { return _name; } set { _name = value; } }
        public Transform transform { get; private set; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Components.Add(component);
            component.Send("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>(Components.OfType<T>());
            for (int i = 0; i < transform.childCount; i++) found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        /// <summary>Runs the named method, if it has one, on each of the object's components.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component c in Components.ToArray()) c.Send(methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal void Send(string methodName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                // Unity logs an exception thrown by a message and goes on with the frame.
                try { method.Invoke(this, null); }
                catch (TargetInvocationException ex) { Console.Error.WriteLine(ex.InnerException); }
                return;
            }
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent._children.Remove(this);
            parent = newParent;
            if (newParent != null) newParent._children.Add(this);
        }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Texture : Object { }

    /// <summary>Nothing draws it, so it keeps nothing.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }

        public void SetPixels(Color[] colors) { }

        public void Apply() { }
    }

    public static class ImageConversion
    {
        /// <summary>The stand-in decodes no image: it reports whether there were bytes to load.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            return data != null && data.Length > 0;
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.LiveObjects<T>();
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>From min up to, not including, max.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? _random.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            // This stub never returns max, which Unity's float Range can return.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed here; Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Time
    {
        /// <summary>
        /// Unlike Unity, where unscaledTime holds still through a frame, this clock moves on
        /// between reads in one frame.
        /// </summary>
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static double _movedOn;

        /// <summary>Real seconds since start, plus what the host moved the clock on.</summary>
        public static float unscaledTime { get { return (float)(Clock.Elapsed.TotalSeconds + _movedOn); } }

        /// <summary>The host's part: lets time pass at once.</summary>
        public static void MoveOn(float seconds)
        {
            _movedOn += seconds;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; }
        public static CursorLockMode lockState { get; set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, BackQuote, Insert, Delete, Home, End, PageUp, PageDown,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> PressedThisFrame = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return PressedThisFrame.Contains(key);
        }
    }

    /// <summary>
    /// The host's part of Unity's player loop: one frame runs Update on every live object with the given
    /// keys pressed, then OnGUI: first for the host's mouse event, or a mouse up for its click or slider,
    /// if any, then for the repaint, which is what the frame drew.
    /// </summary>
    public static class PlayerLoop
    {
        private static Vector2 _mousePosition;

        public static void RunFrame(IEnumerable<KeyCode> pressed = null, Event guiEvent = null)
        {
            Input.PressedThisFrame.Clear();
            if (pressed != null) Input.PressedThisFrame.UnionWith(pressed);
            foreach (GameObject go in Object.LiveObjects<GameObject>()) go.SendMessage("Update");
            if (guiEvent != null) _mousePosition = guiEvent.mousePosition;
            if (guiEvent != null || GUI.InputPending) RunOnGUI(guiEvent ?? new Event(EventType.MouseUp, _mousePosition));
            RunOnGUI(new Event(EventType.Repaint, _mousePosition));
            Input.PressedThisFrame.Clear();
        }

        private static void RunOnGUI(Event guiEvent)
        {
            GUI.BeginFrame(guiEvent);
            foreach (GameObject go in Object.LiveObjects<GameObject>()) go.SendMessage("OnGUI");
            GUI.EndFrame();
        }
    }
}
