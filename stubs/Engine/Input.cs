// Stand-in for the engine's input: key, mouse-button and axis state set by the host. A change
// shows in GetKeyDown / GetKeyUp during the one frame after it; OnGUI sees it as a key event.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool pressed)> changes = new List<(KeyCode, bool)>();
        static readonly List<Event> events = new List<Event>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 pointer = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        /// <summary>The host's side: a key or mouse button goes down or up.</summary>
        public static void SetKey(KeyCode key, bool pressed) => changes.Add((key, pressed));
        /// <summary>The host's side: an axis such as "Mouse X" takes a value until it is set again.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear(); events.Clear();
            foreach (var (key, pressed) in changes)
            {
                if (pressed && held.Add(key)) down.Add(key);
                else if (!pressed && held.Remove(key)) up.Add(key);
                else continue;
                if (key < KeyCode.Mouse0) events.Add(new Event { type = pressed ? EventType.KeyDown : EventType.KeyUp, keyCode = key });
            }
            changes.Clear();
        }

        internal static IEnumerable<Event> KeyEvents() => events.ToArray();

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); changes.Clear(); events.Clear(); axes.Clear();
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool anyKey => held.Count > 0;

        /// <summary>Horizontal and Vertical also follow the A/D and W/S keys and the arrows.</summary>
        public static float GetAxis(string axisName)
        {
            axes.TryGetValue(axisName, out var value);
            if (axisName == "Horizontal") value += Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow);
            if (axisName == "Vertical") value += Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow);
            return axisName.StartsWith("Mouse") ? value : Mathf.Clamp(value, -1f, 1f);
        }

        static float Keys(KeyCode a, KeyCode b) => held.Contains(a) || held.Contains(b) ? 1f : 0f;

        /// <summary>While the cursor is locked the mouse sits at the screen's centre.</summary>
        public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked
            ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : pointer;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum EventType { MouseDown, MouseUp, KeyDown = 4, KeyUp, Layout = 8, Repaint = 7 }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type;
        public KeyCode keyCode;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }
}
