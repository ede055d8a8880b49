/*
 * Collects the renderers under a set of GameObjects into MergerObjectInfo entries that are ready
 * for merging. GetMergerObjects and GetAllMergerObjectsLodAndUp skip excluded objects. They take
 * renderers from a chosen LOD of a LODGroup, or else from the object's own Renderer, and pass each
 * one through CanAddRenderer. Each renderer's mesh is then split with
 * MeshFunctions.SplitSubMeshesIntoMeshes, and entries with ignored materials are dropped.
 * GetMergerObjects can then sort by bounds surface area and keep a leading percentage. Smaller
 * helpers pick a destroy call for play or edit mode, record errors into Merger.ErrorMessage, build
 * absolute asset paths and look up types by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace AdvancedMergerToolkit
{
	public static class MergerFunctions
	{
		#region Util Functions

		public delegate void DestroyObjectDelegate(UnityEngine.Object obj);

		/// <summary>
		/// Destroy is deferred and is not allowed outside play mode, so edit-mode callers get
		/// DestroyImmediate instead.
		/// </summary>
		public static DestroyObjectDelegate GetDestroyObjectFunction()
		{
			if (Application.isPlaying)
				return DestroyObject_IsPlaying;

			return DestroyObject_IsNotPlaying;
		}

		public static void DestroyObject_IsPlaying(UnityEngine.Object obj)
		{
			UnityEngine.Object.Destroy(obj);
		}

		public static void DestroyObject_IsNotPlaying(UnityEngine.Object obj)
		{
			UnityEngine.Object.DestroyImmediate(obj);
		}

		#endregion

		// Default Path For Storage
		public const string DEFAULT_PATH = "Assets/AdvancedMergerToolkit/Generator/Prefabs";

		public static void DisplayProgressBar(bool showProgressBar, string title, string info, float progress)
		{

		}

		/// <summary>
		/// The error is stored in Merger.ErrorMessage even when displayDialogue is false; the flag
		/// only controls the log entry.
		/// </summary>
		public static void DisplayErrorDialog(UnityEngine.Object context, string title, string message, string ok, bool displayDialogue = true)
		{
			if (displayDialogue)
				Debug.LogError(string.Format("{0} / {1}", title, message), context);

			Merger.ErrorMessage = string.Format("{0} / {1}", title, message);
		}

		#region Create Folders

		public static void PrepareFolders(NamingData namingData)
		{

		}

		public static void CreateFolderAtPath(string path, string folderName)
		{

		}

		public static string CreateFolderForAsset(string pathToParentFolder, string folderName)
		{
			return "";
		}

		public static string GetFullApplicationPath(string localPath, string assetName)
		{
			// Application.dataPath ends in /Assets, so dropping its last seven characters leaves
			// the project folder. For example, /Proj/Assets with local path Assets/Prefabs and
			// name a.prefab gives /Proj/Assets/Prefabs/a.prefab.
			var applicationFolder = Application.dataPath.Remove(Application.dataPath.Length - 7, 7);    // Remove /Assets
			var relativePath = string.Format("{0}/{1}", localPath, assetName);
			var assetPath = string.Format("{0}/{1}", applicationFolder, relativePath);

			return assetPath;
		}

		public static bool CheckIfFolderIsValid(string localPathToFolder)
		{
			return true;
		}

		#endregion

		#region Get Mesh Objects

		public static List<MergerObjectInfo> GetMergerObjects(List<GameObject> objs, List<Material> materialsToIgnore, int lodLevel, float minimumSize, bool clampToPercentage, float percentageOfMeshes, bool orderList)
		{
			var list = new List<MergerObjectInfo>(objs.Count);

			// Get Materials To Ignore
			var matsToAvoid = materialsToIgnore != null ? new HashSet<Material>(materialsToIgnore) : new HashSet<Material>();

			// Iterate Through Each Third Level Object, Add All Valid Objects
			foreach (var obj in objs)
			{
				// Check If Exclude
				var mergerObject = obj.GetComponent<MergerObject>();
				if (mergerObject != null && mergerObject.excludeGameObjectFromMerger)
					continue;

				// Check If This Is A LODGroup
				var lodGroup = obj.GetComponent<LODGroup>();
				// When this is false, including for a LODGroup that its MergerObject marks as too
				// short, the object falls back to its own Renderer and contributes nothing if it
				// has none.
				if (CanAddLodFromLodGroup(obj, lodGroup, lodLevel))
				{
					// Add LOD Renderers
					// N.B. - If LOD Is Bigger Than LodGroup, Get Last One
					AddNewObject_LodGroup(list, obj, lodGroup, matsToAvoid, minimumSize, lodLevel);
				}
				else
				{
					// Add Single Renderer
					AddNewObject_GameObject(list, obj, matsToAvoid, minimumSize);
				}
			}

			// Order & Clamp List
			OrderAndClampMergerObjects(list, clampToPercentage, percentageOfMeshes, orderList);

			// Return List
			return list;
		}

		/// <summary>
		/// For a LODGroup, every level from the requested one to the last is added. For example, 4
		/// LODs and minimumLodLevel 1 adds levels 1, 2 and 3, while a level of 6 is clamped to just
		/// level 3. Unlike GetMergerObjects, no ordering or clamping follows.
		/// </summary>
		public static List<MergerObjectInfo> GetAllMergerObjectsLodAndUp(List<GameObject> objs, List<Material> materialsToIgnore, int minimumLodLevel, float minimumSize)
		{
			var list = new List<MergerObjectInfo>(objs.Count);

			// Get Materials To Ignore
			var matsToAvoid = materialsToIgnore != null ? new HashSet<Material>(materialsToIgnore) : new HashSet<Material>();

			// Iterate Through Each Third Level Object, Add All Valid Objects
			foreach (var obj in objs)
			{
				// Check If Exclude
				var mergerObject = obj.GetComponent<MergerObject>();
				if (mergerObject != null && mergerObject.excludeGameObjectFromMerger)
					continue;

				// Check If This Is A LODGroup
				var lodGroup = obj.GetComponent<LODGroup>();
				if (CanAddLodFromLodGroup(obj, lodGroup, minimumLodLevel))
				{
					// Add LOD Renderers
					// N.B. - If LOD Is Bigger Than LodGroup, Get Last One
					for (int i = Mathf.Min(minimumLodLevel, lodGroup.lodCount - 1); i < lodGroup.lodCount; i++)
						AddNewObject_LodGroup(list, obj, lodGroup, matsToAvoid, minimumSize, i);
				}
				else
				{
					// Add Single Renderer
					AddNewObject_GameObject(list, obj, matsToAvoid, minimumSize);
				}
			}

			// Return List
			return list;
		}

		#region Add Renderer Functions

		/// <summary>
		/// Levels past the end read the last LOD; for example, 3 LODs and lodLevel 5 read index 2.
		/// </summary>
		public static void AddNewObject_LodGroup(List<MergerObjectInfo> list, GameObject obj, LODGroup lodGroup, HashSet<Material> matsToAvoid, float minimumSize, int lodLevel)
		{
			// Gets Necessary LOD From LodGroup
			var lods = lodGroup.GetLODs()[Mathf.Min(lodLevel, lodGroup.lodCount - 1)];

			// Get Renderer
			var lodRenderers = lods.renderers;

			// Iterate Renderers
			for (int i = 0; i < lodRenderers.Length; i++)
				AddNewObject_Renderer(list, obj.transform, lodRenderers[i], matsToAvoid, minimumSize);
		}

		public static void AddNewObject_GameObject(List<MergerObjectInfo> list, GameObject obj, HashSet<Material> matsToAvoid, float minimumSize)
		{
			AddNewObject_Renderer(list, obj.transform, obj.GetComponent<Renderer>(), matsToAvoid, minimumSize);
		}

		public static void AddNewObject_Renderer(List<MergerObjectInfo> list, Transform transform, Renderer renderer, HashSet<Material> matsToAvoid, float minimumSize)
		{
			if (renderer == null)
				return;

			// Verify If Can Add
			Mesh mesh;
			if (CanAddRenderer(renderer, minimumSize, out mesh))
				GetMergerObjectInfoFromMesh(list, mesh, transform, renderer, matsToAvoid);
		}

		#endregion

		#region Get Mesh

		private static void GetMergerObjectInfoFromMesh(List<MergerObjectInfo> list, Mesh mesh, Transform transform, Renderer renderer, HashSet<Material> matsToAvoid)
		{ 
			// Create Mergeable Mesh Objects
			var meshes = MeshFunctions.SplitSubMeshesIntoMeshes(mesh, transform, renderer.sharedMaterials, renderer);
			// Only the split meshes whose material is in the ignore set are dropped. The
			// renderer's other materials still produce entries, each tied to the same GameObject
			// and Renderer.
			foreach (var m in meshes)
			{
				// Add If Valid
				if (!matsToAvoid.Contains(m.linkedMaterial))
				{
					var mergerObject = new MergerObjectInfo(renderer.gameObject, renderer, m, m.linkedMaterial);
					list.Add(mergerObject);

				}
			}
		}

		#endregion

		#region Clamp

		public static void OrderAndClampMergerObjects(List<MergerObjectInfo> list, bool clampToPercentage, float percentageOfMeshes, bool orderList)
		{
			// Check Validity
			if (list == null || list.Count == 0)
				return;

			// Only Order If Required
			if (orderList)
			{
				// Get Ordering
				list.Sort(delegate(MergerObjectInfo x, MergerObjectInfo y)
				{
					// y is compared to x, so the list is sorted largest surface area first and the
					// clamp below keeps the biggest objects.
					return GameObjectFunctions.GetSize_BoundsSurfaceArea(y.gameObject).CompareTo(GameObjectFunctions.GetSize_BoundsSurfaceArea(x.gameObject));
				});
			}

			// Clamp To Percent
			var count = (int) (list.Count * percentageOfMeshes / 100.0f);
			// The count truncates toward zero: 7 entries at 50 percent keeps 3, and 1 entry at 50
			// percent gives 0, which empties the list. At 100 percent or above, or without
			// clampToPercentage, nothing is removed.
			if (clampToPercentage && percentageOfMeshes < 100.0f)
			{
				// Clear List
				if (count > 0) 
					list.RemoveRange(count, list.Count - count);
				else
					list.Clear();
			}
		}

		#endregion

		#region Verify Addition

		public static bool CanAddLodFromLodGroup(GameObject obj, LODGroup lodGroup, int minimumLodLevel)
		{
			if (lodGroup != null && lodGroup.lodCount > 0)
			{
				// With dontIncludeAfterLastLod set, a group of 2 LODs asked for level 2 is
				// rejected. Without the flag, the level is later clamped to the last LOD.
				var mergerObject = obj.GetComponent<MergerObject>();

				// Don't Add Level If Don't Include After Last Lod & Odbject Has Less Than lodLevel Lods
				if (mergerObject != null && mergerObject.dontIncludeAfterLastLod && lodGroup.lodCount <= minimumLodLevel)
					return false;

				return true;
			}

			return false;
		}

		public static bool CanAddRenderer(Renderer renderer, float minimumSize, out Mesh mesh)
		{
			// The renderer must be enabled and have a material. The size test is strict, so with
			// minimumSize 0 an object with zero bounds surface area is still rejected. A
			// MeshFilter's mesh is tried first, then a SkinnedMeshRenderer's, and the result is
			// true only when a mesh was found.
			mesh = null;

			// Verify Renderers & Filters
			if (renderer != null && renderer.enabled && renderer.sharedMaterial != null)
			{
				var meshFilter = renderer.GetComponent<MeshFilter>();

				// Verify Mesh
				if (meshFilter != null && GameObjectFunctions.GetSize_BoundsSurfaceArea(renderer.gameObject) > minimumSize)
					mesh = meshFilter.sharedMesh;
				else
				{
					var skinnedSmr = renderer as SkinnedMeshRenderer;
					if (skinnedSmr != null && GameObjectFunctions.GetSize_BoundsSurfaceArea(renderer.gameObject) > minimumSize)
						mesh = skinnedSmr.sharedMesh;
				}
			}

			// Return
			return mesh != null;
		}

		#endregion

		#endregion

		#region Auxiliary

		public static Type GetTypeFromString(string typeName)
		{
			// Get Whole List
			var assemblys = AppDomain.CurrentDomain.GetAssemblies();

			// Search For Needed Type
			foreach (var assembly in assemblys)
			{
				// Assembly.GetType needs the namespace-qualified name and returns null when the
				// type is absent. The first loaded assembly that defines it wins, and null is
				// returned if none does.
				var type = assembly.GetType(typeName);
				if (type != null)
					return type;
			}

			return null;
		}

		#endregion

		#region Package Defines

		public static void AddAmplifyImpostorsDefineToPlayerSettings()
		{
		}
		public static void TryFindAmplifyImpostorsAndSetDefine()
		{	
		}

		#endregion
	}
}
