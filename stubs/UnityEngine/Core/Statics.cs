// Stand-in for Unity's Time, Debug, Application, Screen, Random, PlayerPrefs, Resources, QualitySettings, SystemInfo, written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, unscaledTime, fixedTime, timeSinceLevelLoad, realtimeSinceStartup, timeScale = 1f, fixedDeltaTime = 0.02f, maximumDeltaTime = 0.3333f;
        public static int frameCount;
        /// <summary>
        /// Frame times are fixed here, unlike Unity, which measures the real frame. deltaTime is
        /// fixedDeltaTime times timeScale (0.02 × 1 = 0.02 s by default), and the unscaled and
        /// smooth variants repeat the fixed step.
        /// </summary>
        public static float deltaTime => fixedDeltaTime * timeScale;
        public static float unscaledDeltaTime => fixedDeltaTime;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static double timeAsDouble => time;
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;
        // A frame lasts at least its 0.02 s of real time too, as the code also times things on the system clock.
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static double last = -1;
        internal static void Advance()
        {
            double wait = last + fixedDeltaTime - clock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(wait));
            last = clock.Elapsed.TotalSeconds;
            frameCount++; time += deltaTime; fixedTime = time; timeSinceLevelLoad += deltaTime;
            // realtimeSinceStartup counts fixed steps, not the wall clock, so it ignores the sleep
            // above and any frame that runs long, unlike Unity.
            unscaledTime += fixedDeltaTime; realtimeSinceStartup += fixedDeltaTime;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// This is always true, unlike Unity, where it is false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static event Action<string, string, LogType> logged;
        static void Write(LogType t, object m)
        {
            var s = m is Object o && !o ? "null" : m?.ToString() ?? "Null";
            Host.Out.WriteLine((t == LogType.Log ? "" : t == LogType.Warning ? "Warning: " : "Error: ") + s);
            // Listeners get an empty stack trace, where Unity passes the call's trace.
            logged?.Invoke(s, "", t);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e) { Host.LastException = e; Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(8))); }
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// These do nothing here, while in Unity they draw lines or pause the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version = "1.0", productName = "Program", companyName = "", identifier = "", unityVersion = "stand-in", absoluteURL = "";
        static string pdp;
        public static string persistentDataPath
        {
            // The path comes from the PROGRAM_DATA variable or a temp folder, is created on first
            // read and can be set. Unity's path is fixed by platform and product and is read-only.
            get { if (pdp == null) { pdp = Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? Path.Combine(Path.GetTempPath(), "program-data"); Directory.CreateDirectory(pdp); } return pdp; }
            set => pdp = value;
        }
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        public static event Action<string, string, LogType> logMessageReceived { add => Debug.logged += value; remove => Debug.logged -= value; }
        public static event Action quitting;
        public static void Quit() { quitting?.Invoke(); Host.Quit(); }
        /// <summary>
        /// The exit code is dropped here, while Unity hands it to the process in player builds.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        public static void OpenURL(string url) => Host.Out.WriteLine("OpenURL " + url);
        public static void ExternalCall(string functionName, params object[] args) => Host.Out.WriteLine("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
        public static void ExternalEval(string script) => Host.Out.WriteLine("ExternalEval " + script);
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static float dpi = 96;
        public static bool fullScreen;
        public static FullScreenMode fullScreenMode = FullScreenMode.Windowed;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
        public static void SetResolution(int w, int h, bool full, int rate) => SetResolution(w, h, full);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so every run repeats the same sequence until InitState
        /// is called. Unity seeds randomly at startup.
        /// </summary>
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int seed { get => 0; set => InitState(value); }
        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// This never returns max, though Unity's float Range can.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
        public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1); return v; } }
        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and Save does nothing, so nothing outlasts the
        /// process, unlike Unity.
        /// </summary>
        internal static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public static void SetInt(string k, int v) => data[k] = v;
        public static void SetFloat(string k, float v) => data[k] = v;
        public static void SetString(string k, string v) => data[k] = v;
        public static int GetInt(string k, int d = 0) => data.TryGetValue(k, out var v) && v is int i ? i : d;
        public static float GetFloat(string k, float d = 0) => data.TryGetValue(k, out var v) && v is float f ? f : d;
        public static string GetString(string k, string d = "") => data.TryGetValue(k, out var v) && v is string s ? s : d;
        public static bool HasKey(string k) => data.ContainsKey(k);
        public static void DeleteKey(string k) => data.Remove(k);
        public static void DeleteAll() => data.Clear();
        public static void Save() { }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        public static void Register(string path, Object o) => registered[path] = o;
        /// <summary>
        /// Load finds only objects passed to Register, a method Unity lacks, where Unity loads from
        /// Resources folders.
        /// </summary>
        public static T Load<T>(string path) where T : Object => registered.TryGetValue(path, out var o) ? o as T : null;
        public static Object Load(string path) => registered.TryGetValue(path, out var o) ? o : null;
        public static Object Load(string path, Type type) => registered.TryGetValue(path, out var o) && type.IsInstanceOfType(o) ? o : null;
        public static T[] LoadAll<T>(string path) where T : Object => registered.Where(kv => kv.Key == path || kv.Key.StartsWith(path.TrimEnd('/') + "/")).Select(kv => kv.Value as T).Where(x => x != null).ToArray();
        public static Object[] LoadAll(string path) => LoadAll<Object>(path);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllOf(typeof(T), true).Cast<T>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
        public static void UnloadAsset(Object o) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount, antiAliasing, pixelLightCount = 4;
        public static float shadowDistance = 150;
        public static string[] names = { "Low", "Medium", "High" };
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static DeviceType deviceType => DeviceType.Desktop;
        /// <summary>
        /// These figures are fixed here, where Unity reports the machine's own.
        /// </summary>
        public static int systemMemorySize => 8192;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "none";
        public static int graphicsMemorySize => 0;
        public static bool supportsGyroscope => false;
    }
}
