/*
 * Holds the editor and runtime settings for one merge setup. It manages two child collections, raw
 * (the source objects) and combined (the generated result), plus an ordered list of MergerLOD
 * entries. IsValid checks the setup before work, and GenerateFinalObject hands the whole component
 * to MergerGenerator. In skinned-mesh mode without a duplicate, generated objects are looked for
 * under skinnedTargetSkeletonTransform by a name prefix, so showing, hiding and deleting walk that
 * hierarchy instead of the two collections. Awake seeds the first LOD in edit mode, and Start runs
 * the optional merge, show and delete steps in play mode, in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
	/// <summary>
	/// ExecuteInEditMode lets Awake run in the editor, which is where the first LOD and the grid
	/// are created.
	/// </summary>
	[ExecuteInEditMode]
	public class Merger : MonoBehaviour
	{
		public static string ErrorMessage = "";

		public int editor_switcher = 0;
		/// <summary>
		/// Serialized so the one-time edit-mode setup in Awake survives reloads and does not run
		/// again, even if every LOD is later removed.
		/// </summary>
		[SerializeField] private bool editor_setup = false;
		public bool editorToggle_SkinnedMesh = true;
		public bool editorToggle_Misc = true;
		public bool editorToggle_CustomComponents = true;
		public bool editorToggle_LightmapSettings = true;
		public bool editorToggle_StartupSettings = true;
		public bool editorToggle_Grid = true;
		public bool editor_DrawBoundingBox = false;

		public bool mergeSkinnedMeshes = false;
		/// <summary>
		/// Name prefix that marks generated skinned objects; the show, hide and destroy walks tell
		/// generated objects from original ones only by this prefix.
		/// </summary>
		public string skinnedMeshesGeneratedPrefix = "mergerSM";
		/// <summary>
		/// When true, skinned mode uses the raw/combined collections for toggling and deleting.
		/// When false, those operations walk the skeleton hierarchy instead.
		/// </summary>
		public bool skinnedMeshesGenerateDuplicate = false;
		public bool limitVerticesPerMesh = true;

		public Transform raw;
		public Transform combined;

		public bool copyLayerAndStaticFlags = true;
		public bool NoLightmapUvOverlap = true;
		public bool KeepLightmapReference = false;
		public bool AllowDuplicatedGameObjectsGeneration = false;
		public bool calculateForOutOfBoundsUvs = false;

		/// <summary>
		/// Ordered by LOD level. CanUpdateLODDistanceValue and AddNewLODBeforeIndex keep
		/// lodPercentage falling as the index rises.
		/// </summary>
		public List<MergerLOD> lods;

		public string pathToParentFolder;

		public UnityEngine.LODFadeMode LodFadeMode = LODFadeMode.None;
		public bool LodFadeGroupAnimateCrossfading = false;

		public bool LimitVerticesPerMesh { get { return limitVerticesPerMesh; } }

		/// <summary>
		/// Transforms skipped, together with all their descendants, by the skeleton walks.
		/// </summary>
		public List<Transform> skinnedMeshesExcludeGameObjects;
		public Transform skinnedTargetSkeletonTransform;

		public bool cc_includeCustomComponents = false;
		public bool cc_colliders = false;
		public bool cc_unityColliders = false;
		public bool cc_allRenderersAndMeshFilters = true;
		public List<string> cc_specificComponents;
		public bool cc_specificComponents_SearchThroughAssembly = true;

		public bool autoMergeOnStart = false;
		public bool autoShowCombinedCollectionOnStart = false;
		public bool autoDeleteRawCollectionOnStart = false;

		public MergerGrid mergerGrid;

		/// <summary>
		/// Checks raw and combined first, then each LOD, then the grid, then the skeleton. It
		/// returns false at the first failure and passes displayDialogue through to each error
		/// dialog.
		/// </summary>
		public bool IsValid(bool displayDialogue = true)
		{
			if (!IsRawValid() && !IsCombinedValid())
			{
				MergerFunctions.DisplayErrorDialog(this, "Merger", "Raw and Combined GameObjects are not valid", "Ok", displayDialogue);
				return false;
			}
			else if (!IsRawValid())
			{
				MergerFunctions.DisplayErrorDialog(this, "Merger", "Raw is not valid", "Ok", displayDialogue);
				return false;
			}
			else if (!IsCombinedValid())
			{
				MergerFunctions.DisplayErrorDialog(this, "Merger", "Combined GameObject is not valid", "Ok", displayDialogue);
				return false;
			}

			// A null LOD list passes. The impostor count is checked after each LOD's own
			// validation, so a second AmplifyImpostor LOD fails.
			if (lods != null)
			{
				int impostorCount = 0;
				foreach (MergerLOD lod in lods)
				{
					if (!lod.IsValid(this, displayDialogue))
					{
						return false;
					}

					if (lod.lodType == EMergerLodType.AmplifyImpostor)
					{
						impostorCount++;
						if (impostorCount > 1)
						{
							MergerFunctions.DisplayErrorDialog(this, "Merger", "Can only have 1 Impostor per Merged Object", "Ok", displayDialogue);
							return false;
						}
					}
				}
			}

			// The grid is only checked when results go to the combined collection, which excludes
			// in-place skinned merging.
			if (!mergeSkinnedMeshes || skinnedMeshesGenerateDuplicate)
			{
				if (mergerGrid != null)
				{
					if (!mergerGrid.IsValid(this, displayDialogue))
					{
						return false;
					}
				}
			}

			if (mergeSkinnedMeshes)
			{
				if (skinnedTargetSkeletonTransform == null)
				{
					MergerFunctions.DisplayErrorDialog(this, "Merger", "Skinned Target Skeleton not valid", "Ok", displayDialogue);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// In skinned mode raw only has to exist. Otherwise it must be a direct child of this
		/// object and distinct from combined.
		/// </summary>
		public bool IsRawValid()
		{
			if (mergeSkinnedMeshes)
				return raw != null;
			else
				return raw != null && raw.parent == this.transform && raw != combined;
		}

		public bool IsCombinedValid()
		{
			if (mergeSkinnedMeshes)
				return combined != null;
			else
				return combined != null && combined.parent == this.transform && combined != raw;
		}


		/// <summary>
		/// Looks from lodLevel back down to LOD 0, so a level inherits material merging from any
		/// lower level. For example, lodLevel 2 with only LOD 0 merging returns true.
		/// </summary>
		public bool IsMergeMaterialsEnabled(int lodLevel)
		{
			for (int i = lodLevel; i >= 0; i--)
			{
				if (lods[i].mergerMaterial != null && lods[i].mergerMaterial.mergeMaterial) return true;
			}

			return false;
		}

		public MergerMaterial GetFirstMergerMaterial()
		{
			foreach (MergerLOD lod in lods)
			{
				if (lod.mergerMaterial != null && lod.mergerMaterial.mergeMaterial)
				{
					return lod.mergerMaterial;
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike GetFirstMergerMaterial, this also requires a DefaultMerger LOD, and it returns -1
		/// when none matches.
		/// </summary>
		public int GetFirstMergerMaterialLod()
		{
			for (int i = 0; i < lods.Count; i++)
			{
				if (lods[i].mergerMaterial != null && lods[i].mergerMaterial.mergeMaterial && lods[i].lodType == EMergerLodType.DefaultMerger)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// A new value must stay above the next LOD's percentage and below the previous one's. With
		/// [0.6, 0.3, 0.1], index 1 accepts 0.4 but rejects 0.7 and 0.05.
		/// </summary>
		public bool CanUpdateLODDistanceValue(int index, float newValue)
		{
			if (lods == null || index >= lods.Count) return false;

			bool greater = (index + 1) >= lods.Count || newValue > lods[index + 1].lodPercentage;
			bool smaller = (index - 1) < 0 || newValue < lods[index - 1].lodPercentage;

			return greater && smaller;
		}

		public List<GameObject> GetAvailableObjects()
		{
			return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(raw);
		}

		/// <summary>
		/// Makes lodLevel the single LOD with material merging on; every LOD needs a non-null
		/// mergerMaterial here.
		/// </summary>
		public void SetMergeMaterialsEnabled(int lodLevel)
		{
			for (int i = 0; i < lods.Count; i++)
			{
				lods[i].mergerMaterial.mergeMaterial = false;
			}

			lods[lodLevel].mergerMaterial.mergeMaterial = true;
		}

		/// <summary>
		/// In in-place skinned mode this toggles renderers in the skeleton; otherwise it swaps
		/// which of raw and combined is active.
		/// </summary>
		public void SetOriginalObjectsEnabled(bool showOriginal)
		{
			if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
			{
				SetGeneratedSkinnedMeshEnabled(showOriginal);
			}
			else
			{
				SetCollectionEnabled(showOriginal);
			}
		}

		private void SetCollectionEnabled(bool showRawCollection)
		{
			if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
			{
				SetGeneratedSkinnedMeshEnabled(showRawCollection);
			}
			else
			{
				// Both collections are set together, and only when combined is a valid child, so
				// after the call one is active and the other inactive.
				if (IsCombinedValid())
				{
					raw.gameObject.SetActive(showRawCollection);
					combined.gameObject.SetActive(!showRawCollection);
				}
			}
		}

		/// <summary>
		/// Breadth-first walk from the skeleton root. With showRaw true, renderers without the
		/// generated prefix are enabled and prefixed ones disabled; with showRaw false it is the
		/// reverse. Excluded children are never queued, so their whole subtrees keep their current
		/// renderer state.
		/// </summary>
		private void SetGeneratedSkinnedMeshEnabled(bool showRaw)
		{
			HashSet<Transform> exclusionSet = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
			Queue<Transform> queue = new Queue<Transform>();
			queue.Enqueue(skinnedTargetSkeletonTransform);

			while (queue.Count > 0)
			{
				Transform currentTransform = queue.Dequeue();

				Renderer renderer = currentTransform.GetComponent<Renderer>();
				if (renderer)
				{
					renderer.enabled = showRaw ? !currentTransform.name.StartsWith(skinnedMeshesGeneratedPrefix) : currentTransform.name.StartsWith(skinnedMeshesGeneratedPrefix);
				}

				for (int i = 0; i < currentTransform.childCount; i++)
				{
					Transform child = currentTransform.GetChild(i);
					if (!exclusionSet.Contains(child))
					{
						queue.Enqueue(child);
					}
				}
			}
		}

		public MergerLOD AddNewLOD()
		{
			// The new LOD copies settings from the last LOD when there is one and takes the next
			// level number.
			if (lods == null) lods = new List<MergerLOD>();

			MergerLOD newLod = new MergerLOD();
			if (lods.Count > 0)
			{
				newLod.CopyStatsAsNewMergerLod(lods[lods.Count - 1]);
			}
			lods.Add(newLod);

			newLod.lodLevel = lods.Count - 1;

			return newLod;
		}

		/// <summary>
		/// Returns null for an index outside the list. For index &gt; 0, the new LOD takes the mean
		/// of its neighbours: [0.6, 0.3] at index 1 gives 0.45, so the list becomes [0.6, 0.45,
		/// 0.3]. At index 0, the new LOD takes the old first value, and the old first LOD moves
		/// halfway to the next one, or to 0 if there is none, so [0.6] becomes [0.6, 0.3].
		/// </summary>
		public MergerLOD AddNewLODBeforeIndex(int index)
		{
			if (lods == null) lods = new List<MergerLOD>();

			if (index < 0 || index >= lods.Count) return null;

			MergerLOD newLod = new MergerLOD();
			newLod.CopyStatsAsNewMergerLod(lods[index]);

			if (index < lods.Count)
			{
				if (index > 0)
				{
					newLod.lodPercentage = (lods[index - 1].lodPercentage + lods[index].lodPercentage) / 2;
				}
				else if (index == 0)
				{
					newLod.lodPercentage = lods[index].lodPercentage;
					lods[index].lodPercentage = (lods[index].lodPercentage + (index + 1 < lods.Count ? lods[index + 1].lodPercentage : 0f)) / 2;
				}
			}

			// The lodLevel of the inserted and later entries is reassigned by UpdateLODStats or
			// RemoveLOD.
			lods.Insert(index, newLod);

			return newLod;
		}

		public void RemoveLOD()
		{
			if (lods != null && lods.Count > 0)
			{
				lods.RemoveAt(lods.Count - 1);
			}

			// reorder
			for (int i = 0; i < lods.Count; i++)
			{
				lods[i].lodLevel = i;
			}
		}

		/// <summary>
		/// An index at or past the end is ignored. The remaining LODs are renumbered so that
		/// lodLevel matches position.
		/// </summary>
		public void RemoveLOD(int index)
		{
			if (lods != null && index < lods.Count)
			{
				lods.RemoveAt(index);

				// reorder
				for (int i = 0; i < lods.Count; i++)
				{
					lods[i].lodLevel = i;
				}
			}
		}

		/// <summary>
		/// Runs only in edit mode, and only once for a component with no LODs, giving it one LOD
		/// and a grid.
		/// </summary>
		private void Awake()
		{
			if (!Application.isPlaying)
			{
				if (!editor_setup && (lods == null || lods.Count == 0))
				{
					editor_setup = true;

					AddNewLOD();

					if (mergerGrid == null)
					{
						mergerGrid = new MergerGrid();
					}
				}
			}
		}

		/// <summary>
		/// The merge runs first so the combined collection already has children when the
		/// raw-deletion step checks for them.
		/// </summary>
		public void Start()
		{
			if (Application.isPlaying)
			{
				DoAutoMergeOnStart();
				DoAutoShowCombinedCollectionOnStart();
				DoAutoDeleteRawCollectionOnStart();
			}
		}

		/// <summary>
		/// Creates a new collection object only for whichever of raw and combined fails validation;
		/// an invalid reference is replaced, not repaired.
		/// </summary>
		public void Setup()
		{
			if (!IsRawValid())
			{
				raw = new GameObject("Raw Collection").transform;
				TransformFunctions.SetCleanParent(raw, this.transform);
			}

			if (!IsCombinedValid())
			{
				combined = new GameObject("Combined Collection").transform;
				TransformFunctions.SetCleanParent(combined, this.transform);
			}

			if (mergerGrid == null)
			{
				mergerGrid = new MergerGrid();
			}
		}

		/// <summary>
		/// Renumbers every LOD and refreshes its statistics from the grid's object list.
		/// </summary>
		public void UpdateLODStats()
		{
			List<GameObject> objs = mergerGrid.GetAvailableObjects_NoPositions(this);
			for (int i = 0; i < lods.Count; i++)
			{
				lods[i].lodLevel = i;
				lods[i].UpdateLODDataInfo(objs);
			}
		}

		/// <summary>
		/// Outside in-place skinned mode, only the first child of combined is destroyed.
		/// </summary>
		public void DestroyCombinedCollection()
		{
			if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
			{
				DestroyGeneratedSkinnedObjects(skinnedTargetSkeletonTransform);
			}
			else
			{
				if (combined.childCount > 0)
				{
					MergerFunctions.DestroyObjectDelegate DestroyObj = MergerFunctions.GetDestroyObjectFunction();
					DestroyObj(combined.GetChild(0).gameObject);
				}
			}
		}

		public void DestroyRawCollection()
		{
			if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
			{
				DestroyNonGeneratedSkinnedObjects(skinnedTargetSkeletonTransform, true);
			}
			else
			{
				// Runs backwards so removals do not shift the indices still to be visited.
				for (int i = raw.childCount - 1; i >= 0; i--)
				{
					Destroy(raw.GetChild(i).gameObject);
				}
			}
		}

		/// <summary>
		/// Collects objects during the walk and destroys them afterwards, so the hierarchy is not
		/// changed while it is traversed. A prefixed node is not descended into, because destroying
		/// it removes its subtree as well.
		/// </summary>
		public void DestroyGeneratedSkinnedObjects(Transform targetParent)
		{
			HashSet<Transform> exclusionSet = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
			List<Transform> objessToBeDeleted = new List<Transform>(targetParent.childCount);
			Queue<Transform> queue = new Queue<Transform>();
			queue.Enqueue(targetParent);

			while (queue.Count > 0)
			{
				Transform currentTransform = queue.Dequeue();

				if (currentTransform.name.StartsWith(skinnedMeshesGeneratedPrefix))
				{
					objessToBeDeleted.Add(currentTransform);
				}
				else
				{
					for (int i = 0; i < currentTransform.childCount; i++)
					{
						Transform child = currentTransform.GetChild(i);
						if (!exclusionSet.Contains(child))
						{
							queue.Enqueue(child);
						}
					}
				}
			}

			MergerFunctions.DestroyObjectDelegate DestroyObj = MergerFunctions.GetDestroyObjectFunction();
			for (int i = 0; i < objessToBeDeleted.Count; i++)
			{
				DestroyObj(objessToBeDeleted[i].gameObject);
			}
		}

		/// <summary>
		/// Unlike DestroyGeneratedSkinnedObjects, the walk enters every non-excluded child and
		/// collects each non-prefixed object that has a Renderer.
		/// </summary>
		public void DestroyNonGeneratedSkinnedObjects(Transform targetParent, bool destroyOnlyComponents)
		{
			HashSet<Transform> exclusionSet = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
			List<Transform> objessToBeDeleted = new List<Transform>(targetParent.childCount);
			Queue<Transform> queue = new Queue<Transform>();
			queue.Enqueue(targetParent);

			while (queue.Count > 0)
			{
				Transform currentTransform = queue.Dequeue();

				if (!currentTransform.name.StartsWith(skinnedMeshesGeneratedPrefix) && currentTransform.GetComponent<Renderer>())
				{
					objessToBeDeleted.Add(currentTransform);
				}

				for (int i = 0; i < currentTransform.childCount; i++)
				{
					Transform child = currentTransform.GetChild(i);
					if (!exclusionSet.Contains(child))
					{
						queue.Enqueue(child);
					}
				}
			}

			MergerFunctions.DestroyObjectDelegate DestroyObj = MergerFunctions.GetDestroyObjectFunction();

			// With destroyOnlyComponents, only the Renderer is removed, leaving the GameObject and
			// its children in place.
			if (destroyOnlyComponents)
			{
				for (int i = 0; i < objessToBeDeleted.Count; i++)
				{
					DestroyObj(objessToBeDeleted[i].GetComponent<Renderer>());
				}
			}
			else
			{
				for (int i = 0; i < objessToBeDeleted.Count; i++)
				{
					DestroyObj(objessToBeDeleted[i].gameObject);
				}
			}

		}

		public void ClearLightmapManualComponents()
		{
			if (raw != null)
			{
				// GetComponentsInChildren also returns components on raw itself but skips inactive
				// objects by default.
				MergerManualLightmapSetup[] components = raw.GetComponentsInChildren<MergerManualLightmapSetup>();

				for (int i = 0; i < components.Length; i++)
				{
					Destroy(components[i]);
				}

				components = null;
			}
		}

		/// <summary>
		/// All merge work is delegated to a new MergerGenerator, which receives this whole
		/// component.
		/// </summary>
		public void GenerateFinalObject(bool showProgressBar)
		{
			MergerGenerator generator = new MergerGenerator();
			generator.Generate(this, showProgressBar);
		}

		private void OnDrawGizmosSelected()
		{
			mergerGrid.DrawGridGizmos(raw, false);

			if (lods != null)
			{
				foreach (MergerLOD lod in lods)
				{
					lod.DrawGizmos(this);
				}
			}
		}

		public void DoAutoMergeOnStart()
		{
			// Skipped when the global option disables auto merge; IsValid runs here with its
			// dialog enabled.
			if (autoMergeOnStart && !MergerGlobalOptions.Options.disableAutoMerge && IsValid())
			{
				GenerateFinalObject(false);
			}
		}

		public void DoAutoShowCombinedCollectionOnStart()
		{
			if (autoShowCombinedCollectionOnStart)
			{
				SetCollectionEnabled(false);
			}
		}

		public void DoAutoDeleteRawCollectionOnStart()
		{
			if (autoDeleteRawCollectionOnStart)
			{
				if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
				{
					DestroyNonGeneratedSkinnedObjects(skinnedTargetSkeletonTransform, true);
				}
				else
				{
					// Raw children are deleted only when both collections are valid and combined
					// already has content, so a skipped merge leaves the source objects in place.
					if (IsRawValid() && IsCombinedValid() && combined.childCount > 0)
					{
						for (int i = raw.childCount - 1; i >= 0; i--)
						{
							Destroy(raw.GetChild(i).gameObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// FindObjectsOfType finds only active, loaded Merger components, so inactive ones are left
		/// as they are.
		/// </summary>
		public static void ShowAllRawCollections()
		{
			Merger[] mergers = FindObjectsOfType<Merger>();

			for (int i = 0; i < mergers.Length; i++)
			{
				mergers[i].SetCollectionEnabled(true);
			}
		}

		public static void ShowAllCombinedCollections()
		{
			Merger[] mergers = FindObjectsOfType<Merger>();

			for (int i = 0; i < mergers.Length; i++)
			{
				mergers[i].SetCollectionEnabled(false);
			}
		}

		/// <summary>
		/// Generates each active Merger without calling IsValid first, unlike DoAutoMergeOnStart.
		/// </summary>
		public static void GenerateAllCollections()
		{
			Merger[] mergers = FindObjectsOfType<Merger>();

			for (int i = 0; i < mergers.Length; i++)
			{
				mergers[i].GenerateFinalObject(false);
			}
		}

	}
}
