using System;
using UnityEngine;

// The program's start: Unity would load the scene files; here each scene is built in code (scenes.cs),
// scene 0 is loaded and the console (the stand-in's screen, keyboard and mouse) reads standard input.
public static class start
{
    public static void Main(string[] args)
    {
        AdvancedMergerToolkit.MergerGlobalOptionsAsset.Register();
        if (Array.IndexOf(args, "--merger-example") >= 0)
        {
            mergerexample.run();
            return;
        }
        scenebuilders.register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Host.RunFrames(1);
        Host.RunConsole(Console.In);
    }
}
