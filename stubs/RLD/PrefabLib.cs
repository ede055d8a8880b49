// Stand-in for RLD's prefab library (RTPrefabLibDb, RTPrefabLib, RTPrefab; modified fork): libraries of prefabs that the
// program's start fills (CreateLib + CreatePrefab) and a spawn that instantiates one and raises PrefabBeforeSpawned/PrefabSpawned.
using System.Collections.Generic;
using UnityEngine;

namespace RLD
{
    public delegate void PrefabLibDbPrefabSpawnedHander(RTPrefab prefab, GameObject spawnedObject);

    public class RTPrefab
    {
        public GameObject UnityPrefab;
        public Texture2D PreviewTexture;
        public Sprite PreviewSprite;
        // As in the fork, a prefab made by hand joins the active library (misystems makes its devices' prefabs this way).
        public RTPrefab() { RTPrefabLibDb.Existing?.Lib?.prefabs.Add(this); }
        internal RTPrefab(GameObject prefab) { UnityPrefab = prefab; }
    }

    public class RTPrefabLib
    {
        internal readonly List<RTPrefab> prefabs = new List<RTPrefab>();
        public string Name;
        public int NumPrefabs => prefabs.Count;
        public RTPrefab GetPrefab(int index) => prefabs[index];
        public RTPrefab CreatePrefab(GameObject unityPrefab)
        {
            var p = new RTPrefab(unityPrefab);
            prefabs.Add(p);
            return p;
        }
    }

    public class RTPrefabLibDb : MonoSingleton<RTPrefabLibDb>
    {
        readonly List<RTPrefabLib> libs = new List<RTPrefabLib>();
        public int _LibIndex;
        public int NumLibs => libs.Count;
        public RTPrefabLib Lib => _LibIndex >= 0 && _LibIndex < libs.Count ? libs[_LibIndex] : null;
        public RTPrefabLib GetLib(int index) => libs[index];
        public event PrefabLibDbPrefabSpawnedHander PrefabBeforeSpawned;
        public event PrefabLibDbPrefabSpawnedHander PrefabSpawned;

        public RTPrefabLib CreateLib(string name)
        {
            var lib = new RTPrefabLib { Name = name };
            libs.Add(lib);
            _LibIndex = libs.Count - 1;
            return lib;
        }

        // The user's pick in the library panel: PrefabBeforeSpawned while the copy doesn't exist yet (no object to pass; the
        // program's handler only records its undo state), then the copy (Unity names it "NAME(Clone)") and PrefabSpawned.
        public GameObject SpawnPrefab(RTPrefab prefab)
        {
            PrefabBeforeSpawned?.Invoke(prefab, null);
            var o = Instantiate(prefab.UnityPrefab);
            o.SetActive(true);
            PrefabSpawned?.Invoke(prefab, o);
            return o;
        }

        public GameObject SpawnPrefab(string name)
        {
            foreach (var lib in libs) foreach (var p in lib.prefabs) if (p.UnityPrefab != null && p.UnityPrefab.name == name) return SpawnPrefab(p);
            return null;
        }
    }
}
