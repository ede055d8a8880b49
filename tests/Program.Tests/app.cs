using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the program as a user does: the server stand-in on loopback, the scenes the start registers, the console.
public static class app
{
    static int port;
    public static string data;

    public static int serverport
    {
        get
        {
            if (port == 0)
            {
                data = Path.Combine(Path.GetTempPath(), "talsarotests-" + Guid.NewGuid().ToString("N"));
                port = serverhost.Start(data);
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
                // This first fresh() takes the snapshot of the statics, before any scene has run.
                fresh();
                scenebuilders.register();
            }
            return port;
        }
    }

    // The program's statics as a new start of the program has them, the mouse and keys released: each test is a new session
    static Dictionary<FieldInfo, object> initial;
    public static void fresh()
    {
        // The first call records each static's value, and every later call writes the recorded
        // values back. Generic type definitions and compiler-generated names are skipped, and
        // const and readonly fields are never written.
        if (initial == null)
            initial = new[] { typeof(talsaromain).Assembly, typeof(RLD.Hotkeys).Assembly }.SelectMany(a => a.GetTypes())
                .Where(t => !t.IsGenericTypeDefinition && !t.Name.StartsWith("<"))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly && !f.Name.StartsWith("<"))
                .ToDictionary(f => f, f => copy(f.GetValue(null)));
        else
            foreach (KeyValuePair<FieldInfo, object> kv in initial)
                kv.Key.SetValue(null, copy(kv.Value));
        // Unity's own statics are outside the snapshot. The device editor's stop turns physics
        // simulation off, so it is switched back on here.
        Physics.autoSimulation = true;
        Host.Execute("release");
    }

    /// <summary>
    /// Arrays and generic lists are copied, so a test that adds to one leaves the snapshot as it
    /// was. Any other object is shared, and changes made inside it carry over to the next test.
    /// </summary>
    static object copy(object v) => v is Array a ? a.Clone() : v is IList l && v.GetType().IsGenericType ? Activator.CreateInstance(v.GetType(), l) : v;

    // Loads a scene as SceneManager.LoadScene does, and returns what the frames printed
    public static string load(int scene)
    {
        _ = serverport;
        // The loaded scene is in place only from the next frame, and three frames let its first
        // updates print.
        return capture(() => { SceneManager.LoadScene(scene); Host.RunFrames(3); });
    }

    // One console command, and what it printed
    public static string run(string command) => capture(() => Host.Execute(command));

    // An object's path as `show` prints it: from the scene root, a name that siblings share with #2, #3... from its second one on
    public static string path(GameObject g)
    {
        Transform p = g.transform.parent;
        IEnumerable<GameObject> siblings = p == null ? UnityEngine.Object.FindObjectsOfType<GameObject>(true).Where(x => x.transform.parent == null)
            : Enumerable.Range(0, p.childCount).Select(i => p.GetChild(i).gameObject);
        // Counts the same-named siblings before g. The third "wheel" among its siblings gives
        // "wheel#3", while the first keeps the bare name.
        int n = siblings.TakeWhile(x => x != g).Count(x => x.name == g.name) + 1;
        return (p == null ? "" : path(p.gameObject) + "/") + g.name + (n > 1 ? "#" + n : "");
    }

    // A click on an object of the 3D view (or, if it has no collider of its own, on one of its parts), where `show` says
    // that a click reaches it
    public static void select(GameObject g)
    {
        run("wait 0.3");
        string p = path(g);
        string[] lines = run("show").Split('\n');
        // If the object has no line of its own, the first line of a descendant that has a 3D
        // position is used.
        string line = lines.FirstOrDefault(l => l.StartsWith(p + " 3d at ")) ?? lines.FirstOrDefault(l => l.StartsWith(p + "/") && l.Contains(" 3d at "));
        Assert.True(line != null, p + " not in the 3D view: " + string.Join(", ", lines.Where(l => l.Contains(" 3d at "))));
        // The last two words of the line are the mouse coordinates.
        string[] at = line.Trim().Split(' ');
        run($"mouse {at[^2]} {at[^1]}");
        run("press");
        run("release");
    }

    // An object from the editor's library (its button clicked), once its loading message has closed
    public static GameObject add(string name)
    {
        settle();
        string said = run("click \"Canvas/edittoolbox/library/" + name + "\"");
        settle();
        // When several objects carry that name, the last one found is taken.
        GameObject g = UnityEngine.Object.FindObjectsOfType<msystem>().LastOrDefault(m => m.internalname == name)?.gameObject;
        Assert.True(g != null, name + ": " + said);
        return g;
    }

    // The file browser, once it shows: a name typed, then its button
    public static void pick(string name, string button = "ok")
    {
        Assert.True(until(() => GameObject.Find("FileBrowser") != null));
        run("type FileBrowser/filename " + name);
        run("click FileBrowser/" + button);
    }

    // A click on the ground at the view's corner: RLD's click-select clears the selection (a new object's fit to view then
    // leaves the camera where it is)
    public static void deselect()
    {
        run("mouse 5 5");
        run("press");
        run("release");
    }

    // Frames until the condition holds (the server answers on a later frame)
    public static bool until(Func<bool> condition, int frames = 300)
    {
        // The condition is checked before each frame and once more at the end, so it may hold on
        // the last frame. With 0 frames it is checked just once.
        for (int i = 0; i < frames && !condition(); i++)
            Host.Frame();
        return condition();
    }

    // The editor's messages, and the interaction they disable, last in real time: frames until they have closed
    public static void settle()
    {
        FieldInfo msg = typeof(talsaromain).GetField("msg", BindingFlags.NonPublic | BindingFlags.Instance);
        talsaromain t = UnityEngine.Object.FindObjectOfType<talsaromain>();
        Stopwatch w = Stopwatch.StartNew();
        do Host.Frame();
        while ((talsaromain.interactdisabled || (UnityEngine.Object)msg.GetValue(t) != null) && w.ElapsedMilliseconds < 8000);
        Host.RunFrames(2);
    }

    static string capture(Action a)
    {
        StringWriter w = new StringWriter();
        TextWriter old = Host.Out;
        Host.Out = w;
        // Host.Out is put back even when the action throws.
        try { a(); } finally { Host.Out = old; }
        return w.ToString();
    }

    // Behind the licence check: the statics as login.cs sets them after a successful answer. Only a test sets them.
    public static void signedin(string status = "3", string fullname = "Prof Test::2030-06-30")
    {
        _ = serverport;
        // fresh() runs first, so the values a previous test signed in with are gone before these
        // are set.
        fresh();
        login.talsarouserid = xyz.userid = "7";
        login.talsarousername = xyz.username = "prof";
        login.talsarouserstatus = status;
        login.talsaromainuserstatus = "";
        login.talsarouseremail = "prof@school.example";
        login.talsarofullname = fullname;
    }
}
