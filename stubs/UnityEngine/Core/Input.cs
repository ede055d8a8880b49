// Stand-in for Unity's Input, KeyCode, Touch and Cursor (driven by the console), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps pressed keys in three sets that the console driver fills through SetKey and clears
    /// each frame with EndFrame, and answers key, button and axis queries from those sets with
    /// fixed mouse and no touch, unlike Unity, which reads real devices and Input Manager settings.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Exclaim = 33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
        Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe, RightCurlyBracket, Tilde,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Vector3 mouse, lastMouse;
        static Vector2 scroll;
        public static Vector3 mousePosition { get => mouse; internal set => mouse = value; }
        public static Vector2 mouseScrollDelta { get => scroll; internal set => scroll = value; }
        public static string inputString { get; internal set; } = "";
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => default;
        public static string compositionString => "";
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static Vector3 acceleration => Vector3.zero;

        internal static void SetKey(KeyCode k, bool isDown)
        {
            // Only key codes from Space to Tilde add a character, so inputString gets no capitals,
            // backspace or return, unlike Unity, where it holds the typed text including '\b' and
            // '\n'.
            if (isDown) { if (held.Add(k)) { down.Add(k); if (k >= KeyCode.Space && k <= KeyCode.Tilde) inputString += (char)k; } }
            else if (held.Remove(k)) up.Add(k);
        }
        internal static void SetMouseButton(int b, bool isDown) => SetKey(KeyCode.Mouse0 + b, isDown);
        internal static void EndFrame() { down.Clear(); up.Clear(); lastMouse = mouse; scroll = Vector2.zero; inputString = ""; }

        internal static KeyCode Parse(string name)
        {
            var n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
                case "enter": case "return": return KeyCode.Return; case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand; case "right cmd": return KeyCode.RightCommand; case "esc": return KeyCode.Escape;
            }
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int b)) return KeyCode.Mouse0 + b;
            return Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);

        /// <summary>
        /// An unknown name maps to no keys, so GetButton gives false and GetAxis gives 0, unlike
        /// Unity, which throws an ArgumentException for a button or axis that is not set up.
        /// </summary>
        static KeyCode[] ButtonKeys(string name) => name switch
        {
            "Fire1" => new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, "Fire2" => new[] { KeyCode.LeftAlt, KeyCode.Mouse1 }, "Fire3" => new[] { KeyCode.LeftShift, KeyCode.Mouse2 },
            "Jump" => new[] { KeyCode.Space }, "Submit" => new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space }, "Cancel" => new[] { KeyCode.Escape },
            _ => new KeyCode[0]
        };
        public static bool GetButton(string name) => Array.Exists(ButtonKeys(name), GetKey);
        public static bool GetButtonDown(string name) => Array.Exists(ButtonKeys(name), GetKeyDown);
        public static bool GetButtonUp(string name) => Array.Exists(ButtonKeys(name), GetKeyUp);
        /// <summary>
        /// Returns the same value as GetAxis; in Unity GetAxis eases keyboard axes toward their
        /// target while GetAxisRaw jumps straight to -1, 0 or 1.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        public static float GetAxis(string name)
        {
            float k(KeyCode a, KeyCode b) => (held.Contains(a) ? 1 : 0) - (held.Contains(b) ? 1 : 0);
            switch (name)
            {
                case "Horizontal": return Mathf.Clamp(k(KeyCode.RightArrow, KeyCode.LeftArrow) + k(KeyCode.D, KeyCode.A), -1, 1);
                case "Vertical": return Mathf.Clamp(k(KeyCode.UpArrow, KeyCode.DownArrow) + k(KeyCode.W, KeyCode.S), -1, 1);
                case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return scroll.y * 0.1f;
                default: return 0;
            }
        }
        public static void ResetInputAxes() { held.Clear(); down.Clear(); up.Clear(); }
    }

    public enum IMECompositionMode { Auto, On, Off }
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
}
