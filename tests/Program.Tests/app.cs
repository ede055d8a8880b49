using System;
using System.IO;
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
                scenebuilders.register();
            }
            return port;
        }
    }

    // Loads a scene as SceneManager.LoadScene does, and returns what the frames printed
    public static string load(int scene)
    {
        _ = serverport;
        return capture(() => { SceneManager.LoadScene(scene); Host.RunFrames(3); });
    }

    // One console command, and what it printed
    public static string run(string command) => capture(() => Host.Execute(command));

    // Frames until the condition holds (the server answers on a later frame)
    public static bool until(Func<bool> condition, int frames = 300)
    {
        for (int i = 0; i < frames && !condition(); i++)
            Host.Frame();
        return condition();
    }

    static string capture(Action a)
    {
        StringWriter w = new StringWriter();
        TextWriter old = Host.Out;
        Host.Out = w;
        try { a(); } finally { Host.Out = old; }
        return w.ToString();
    }

    // Behind the licence check: the statics as login.cs sets them after a successful answer. Only a test sets them.
    public static void signedin(string status = "3", string fullname = "Prof Test::2030-06-30")
    {
        _ = serverport;
        login.talsarouserid = xyz.userid = "7";
        login.talsarousername = xyz.username = "prof";
        login.talsarouserstatus = status;
        login.talsaromainuserstatus = "";
        login.talsarouseremail = "prof@school.example";
        login.talsarofullname = fullname;
    }
}
