// Stand-in for Unity's immediate GUI, Gizmos, AudioSource, TextMesh and UnsafeUtility (nothing drawn or played), written from this project's callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds settings only as fields; the AudioSource play flag is the one state that changes.
    /// </summary>
    public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyle() { }
        /// <summary>
        /// Leaves normal.background null, unlike Unity, which copies it too.
        /// </summary>
        public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; }
    }
    public class GUISkin { public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(); }
    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white, contentColor = Color.white, backgroundColor = Color.white;
        public static void Label(Rect r, string text) { }
        public static void Label(Rect r, string text, GUIStyle style) { }
        public static void Box(Rect r, string text) { }
        public static void Box(Rect r, string text, GUIStyle style) { }
    }
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class AudioClip : Object { public float length; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Stays true until Stop or Pause; in Unity a non-looping source stops by itself when its
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1, lineSpacing = 1;
        public FontStyle fontStyle;
        public TextAnchor anchor;
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsSessionInfo { public static long sessionId = 1; }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        public static void MemCpy(void* destination, void* source, long size) => Buffer.MemoryCopy(source, destination, size, size);
    }
}
