// Stand-in for RendaVel's RendaVel.Runtime.PCL (font set-up and its console), written from this project's callers.
namespace RendaVel.Runtime.PCL
{
    public static class PCLTools
    {
        public static void initfonts() { }
    }

    public static class Console
    {
        public static void WriteLine(string text) { UnityEngine.Debug.Log(text); }
    }
}
