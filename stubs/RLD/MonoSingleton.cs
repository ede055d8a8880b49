// Stand-in for RLD's MonoSingleton<T> (runtime level design, modified fork): the scene's one instance, made on first use.
using UnityEngine;

namespace RLD
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;
        internal static T Existing => instance != null ? instance : (instance = FindObjectOfType<T>());
        public static T Get => Existing != null ? instance : (instance = new GameObject(typeof(T).Name).AddComponent<T>());
    }

    // The fork's global hotkey switches: snapobject sets globalactivekey to start a surface snap; disablehotkeys while typing.
    public static class Hotkeys
    {
        public static KeyCode globalactivekey = KeyCode.None;
        public static bool disablehotkeys;
    }
}
