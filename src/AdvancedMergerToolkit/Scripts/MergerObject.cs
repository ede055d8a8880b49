/*
 * A per-object component that holds four public merge flags; two of them are also exposed through
 * read-only properties that simply return the matching field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AdvancedMergerToolkit
{
    public class MergerObject : MonoBehaviour
    {
        /*CONFIG SETTINGS FOR SELECTED OBJECT MERGE AND COMBINE*/
        public bool excludeGameObjectFromMerger = false;
        public bool generateDuplicatedGameObject = false;
        public bool includeColliders = false;
        public bool dontIncludeAfterLastLod = false;

        public bool IncludeColliders { get { return includeColliders; } }
        public bool DontIncludeAfterLastLod { get { return dontIncludeAfterLastLod; } }
    }
}
