/*
 * Holds project-wide Merger settings in a ScriptableObject asset reached through the static
 * Options property; MergerGenerator appends this asset's bakedData after a material's own baked
 * data when that material uses global data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    [CreateAssetMenu(fileName = "Merger Global Options", menuName = "Assets/AdvancedMergerToolkit/MergerGlobalOptions", order = 1)]
    public class MergerGlobalOptions : ScriptableObject
    {
        private static MergerGlobalOptions options;

        [Header("Global Baked Material Data")]
        public List<MergerMaterialBakedData> bakedData;

        public static MergerGlobalOptions Options
        {
            get
            {
                if (options == null)
                {
                    // Loaded from Resources on first access and cached; if no asset exists, null
                    // is returned and the load is tried again on the next access.
                    options = Resources.Load<MergerGlobalOptions>("AdvancedMergerToolkit/Merger Global Options");
                }
                return options;
            }
        }

        [Header("Cleanup Previously Merged Assets (Slower)")]
        public bool performInitialCleanup = true;

        [Header("Save Prefab and Meshes to Disk (Disable for faster generation (Higher Scene Size))")]
        public bool saveDataToDisk = true;

        [Header("Disable the Auto Merge in all Merger Components")]
        public bool disableAutoMerge = false;

        [Header("Grid System")]
        public bool drawGridPreview = true;
        public Vector3 gridGlobalOffset = new Vector3(0f, 0f, 0f);
        public Vector3 gridGlobalLength = new Vector3(1f, 1f, 1f);
    }
}
