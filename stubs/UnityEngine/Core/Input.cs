// Stand-in for UnityEngine.Input, KeyCode, Event (IMGUI events), Cursor and GUI: device state that the host or a test sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Escape = 27, Comma = 44, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadMinus = 269, KeypadPlus = 270,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>();

        /// <summary>Screen pixels, origin bottom-left; set by the host or a test.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);

        /// <summary>Stand-in: presses or releases a key; GetKeyDown/GetKeyUp report it until the end of the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed && held.Remove(key)) up.Add(key);
        }

        /// <summary>Stand-in: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && mouseHeld.Add(button)) mouseDown.Add(button);
            if (!pressed) mouseHeld.Remove(button);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mouseHeld.Clear();
            mousePosition = default;
        }
    }

    public enum EventType { KeyDown = 4, ScrollWheel = 6, Repaint = 7 }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    /// <summary>An IMGUI event. The host sets Event.current before a frame; OnGUI sees it once, then it is cleared.</summary>
    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public EventModifiers modifiers { get; set; }
        public Vector2 delta { get; set; }
        public bool control => (modifiers & EventModifiers.Control) != 0;

        /// <summary>A key-down event from a description: prefixes ^ Control, # Shift, &amp; Alt, % Command; "[+]" a keypad key; a key name or character.</summary>
        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            int i = 0;
            for (; i < key.Length - 1; i++)
            {
                var flag = key[i] switch
                {
                    '^' => EventModifiers.Control, '#' => EventModifiers.Shift,
                    '&' => EventModifiers.Alt, '%' => EventModifiers.Command, _ => EventModifiers.None,
                };
                if (flag == EventModifiers.None) break;
                e.modifiers |= flag;
            }
            string name = key.Substring(i);
            if (name.Length > 2 && name[0] == '[' && name[name.Length - 1] == ']')
            {
                e.modifiers |= EventModifiers.Numeric;
                name = name.Substring(1, name.Length - 2);
                e.keyCode = name == "+" ? KeyCode.KeypadPlus : name == "-" ? KeyCode.KeypadMinus : KeyCode.None;
            }
            else if (name.Length == 1)
            {
                char ch = char.ToLowerInvariant(name[0]);
                e.keyCode = ch >= 'a' && ch <= 'z' ? KeyCode.A + (ch - 'a')
                    : ch >= '0' && ch <= '9' ? KeyCode.Alpha0 + (ch - '0')
                    : ch == '.' ? KeyCode.Period : ch == ',' ? KeyCode.Comma : KeyCode.None;
            }
            else if (Enum.TryParse(name, true, out KeyCode code)) e.keyCode = code;
            if (e.keyCode == KeyCode.None) Debug.LogError("Unable to find key name that matches '" + name + "'");
            return e;
        }

        /// <summary>Same type and modifiers (Caps Lock aside) and, for key events, the same key.</summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Event other)) return false;
            if (type != other.type) return false;
            if ((modifiers & ~EventModifiers.CapsLock) != (other.modifiers & ~EventModifiers.CapsLock)) return false;
            return type != EventType.KeyDown || keyCode == other.keyCode;
        }

        public override int GetHashCode() => HashCode.Combine(type, keyCode, modifiers & ~EventModifiers.CapsLock);
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>No cursor is drawn.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    /// <summary>Immediate-mode drawing: keeps the colour, draws nothing.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
