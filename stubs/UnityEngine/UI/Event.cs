// Stand-in for Unity's immediate-mode Event (the keyboard events that input fields process), written from this project's callers.
using System;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public sealed class Event
    {
        public EventType type = EventType.Layout;
        public KeyCode keyCode;
        public char character;
        public static Event current = new Event();

        // A character ("a"), or a key name ("backspace", "return", "left", "delete"...).
        public static Event KeyboardEvent(string key)
        {
            Event e = new Event { type = EventType.KeyDown };
            if (key.Length == 1)
            {
                e.character = key[0];
                Enum.TryParse(char.IsDigit(key[0]) ? "Alpha" + key : key.ToUpperInvariant(), out e.keyCode);
                return e;
            }
            // Modifier prefixes (&, ^, %, #) are not parsed here as Unity's Event.KeyboardEvent
            // does, so such a string gives KeyCode.None.
            string n = key.ToLowerInvariant();
            n = n == "enter" ? "return" : n == "left" || n == "right" || n == "up" || n == "down" ? n + "arrow" : n;
            Enum.TryParse(n, true, out e.keyCode);
            e.character = e.keyCode == KeyCode.Return ? '\n' : e.keyCode == KeyCode.Tab ? '\t' : e.keyCode == KeyCode.Space ? ' ' : '\0';
            return e;
        }
    }
}
