// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Event) in place of its
// renderer: it draws nothing, and keeps what a frame drew as text, a line a control and one line for each
// horizontal group, for the host to print. The host clicks a button or sets a slider for the next frame,
// whose OnGUI for that input comes before its repaint, as in Unity. A window moves when dragged by its
// DragWindow rect.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, Repaint, Used }

    public class Event
    {
        public Event(EventType type, Vector2 mousePosition)
        {
            this.type = type;
            rawType = type;
            this.mousePosition = mousePosition;
        }

        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public EventType rawType { get; private set; }
        /// <summary>The host presses the left button only.</summary>
        public int button { get { return 0; } }
        public Vector2 mousePosition { get; private set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }

    public class GUIStyle
    {
        public RectOffset border, padding, margin;
        public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public float fixedWidth;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            border = other.border;
            padding = other.padding;
            margin = other.margin;
            normal = other.normal.Copy();
            onNormal = other.onNormal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            fixedWidth = other.fixedWidth;
        }
    }

    public class GUISkin
    {
        public GUIStyle window = new GUIStyle(), box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
        public GUIStyle verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static List<string> _lines = new List<string>();
        private static List<string> _buttons = new List<string>();
        private static List<string> _lastButtons = new List<string>();
        private static readonly List<string> Group = new List<string>();
        private static int _groupDepth;
        private static string _clicked;
        private static int _sliderNumber, _slidersDrawn;
        private static float _sliderValue;
        private static Rect _window, _dragStartWindow;
        private static int _windowId;
        private static int? _draggedWindow;
        private static Vector2 _dragStartMouse;

        public static GUISkin skin { get; set; } = new GUISkin();
        public static int depth { get; set; }
        public static Color backgroundColor { get; set; }

        /// <summary>What the last frame drew, a line each.</summary>
        public static IReadOnlyList<string> LastFrame { get; private set; } = new List<string>();
        /// <summary>The rect of the window the last frame drew, if any.</summary>
        public static Rect? LastWindow { get; private set; }

        /// <summary>
        /// The host's click, reported by the next frame's button whose text is the given text, else by
        /// the first that contains it, as the last frame drew them. False if there is none.
        /// </summary>
        public static bool Click(string text)
        {
            _clicked = _lastButtons.FirstOrDefault(b => b == text) ?? _lastButtons.FirstOrDefault(b => b.Contains(text));
            return _clicked != null;
        }

        /// <summary>The host moves the n-th slider (from 1, in drawing order) to the value in the next frame.</summary>
        public static void SetSlider(int number, float value)
        {
            _sliderNumber = number;
            _sliderValue = value;
        }

        /// <summary>Draws the window; the rect it returns carries the move of a drag by DragWindow.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            LastWindow = clientRect;
            Record(string.Format(CultureInfo.InvariantCulture, "Window: x={0} y={1} width={2} height={3}", clientRect.x, clientRect.y, clientRect.width, clientRect.height));
            _window = clientRect;
            _windowId = id;
            func(id);
            // A release anywhere, used or not, ends the drag.
            if (Event.current.rawType == EventType.MouseUp) _draggedWindow = null;
            return _window;
        }

        /// <summary>
        /// A press that no control has used, inside the window and the rect (in the window's own
        /// coordinates), starts dragging the window; each mouse drag then moves it by the mouse's
        /// movement since the press.
        /// </summary>
        public static void DragWindow(Rect position)
        {
            Event current = Event.current;
            Rect dragRect = new Rect(_window.x + position.x, _window.y + position.y, position.width, position.height);
            if (current.type == EventType.MouseDown && _window.Contains(current.mousePosition) && dragRect.Contains(current.mousePosition))
            {
                _draggedWindow = _windowId;
                _dragStartMouse = current.mousePosition;
                _dragStartWindow = _window;
                current.Use();
            }
            else if (current.type == EventType.MouseDrag && _draggedWindow == _windowId)
            {
                Vector2 moved = current.mousePosition - _dragStartMouse;
                _window = new Rect(_dragStartWindow.x + moved.x, _dragStartWindow.y + moved.y, _window.width, _window.height);
                current.Use();
            }
        }

        internal static bool InputPending
        {
            get { return _clicked != null || _sliderNumber > 0; }
        }

        internal static void BeginFrame(Event guiEvent)
        {
            Event.current = guiEvent;
            _lines = new List<string>();
            _buttons = new List<string>();
            _slidersDrawn = 0;
            LastWindow = null;
        }

        internal static void EndFrame()
        {
            LastFrame = _lines;
            _lastButtons = _buttons;
            _clicked = null;
            _sliderNumber = 0;
        }

        internal static void Record(string control)
        {
            if (_groupDepth > 0) Group.Add(control);
            else _lines.Add(control);
        }

        internal static void BeginGroup()
        {
            _groupDepth++;
        }

        internal static void EndGroup()
        {
            if (--_groupDepth > 0 || Group.Count == 0) return;
            _lines.Add(string.Join(" | ", Group));
            Group.Clear();
        }

        internal static bool Button(string text)
        {
            _buttons.Add(text);
            Record("Button: " + text);
            if (_clicked == null || text != _clicked) return false;
            _clicked = null;
            return true;
        }

        internal static float Slider(float value, float min, float max)
        {
            _slidersDrawn++;
            if (_slidersDrawn == _sliderNumber) value = Mathf.Clamp(_sliderValue, min, max);
            Record(string.Format(CultureInfo.InvariantCulture, "Slider {0}: {1} ({2}-{3})", _slidersDrawn, value, min, max));
            return value;
        }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.BeginGroup(); }
        public static void EndHorizontal() { GUI.EndGroup(); }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label: " + text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Image"); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Box: " + text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(text); }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.Slider(value, leftValue, rightValue); }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
    }
}
