using UnityEngine;

namespace AdvancedMergerToolkit
{
    /// <summary>
    /// The global options asset (Resources/AdvancedMergerToolkit/Merger Global Options) with its default values, registered where Resources.Load finds it.
    /// </summary>
    public static class MergerGlobalOptionsAsset
    {
        /// <summary>
        /// Load path under Resources that Register checks for an existing options asset, and the
        /// path the default instance is registered under.
        /// </summary>
        public const string RESOURCE_PATH = "AdvancedMergerToolkit/Merger Global Options";

        /// <summary>
        /// Runs before the first scene loads, so the options exist before any scene code asks for
        /// them.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Register()
        {
            // Only creates a default instance when no asset is found, so an authored asset always
            // takes precedence.
            if (Resources.Load<MergerGlobalOptions>(RESOURCE_PATH) == null)
            {
                MergerGlobalOptions options = ScriptableObject.CreateInstance<MergerGlobalOptions>();
                options.name = "Merger Global Options";
                Resources.Register(RESOURCE_PATH, options);
            }
        }
    }
}
