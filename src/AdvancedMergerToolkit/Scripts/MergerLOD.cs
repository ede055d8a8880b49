/*
 * Holds the settings and statistics for one level of detail of a Merger. Each request for objects
 * goes through MergerFunctions.GetMergerObjects with this level's ignore list, minimum size and
 * percentage. It uses specificLodToUse instead of lodLevel when useSpecificLod is set. IsValid
 * checks the fields the chosen lodType needs, and UpdateLODDataInfo fills the object, vertex and
 * face counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
	[Serializable]
	public class MergerLOD
	{
		#region LOD_Internals

		// LOD Binding Stuff
		public bool editor_foldout = true;
		public int lodLevel = -1;

		// LOD Mode
		public EMergerLodType lodType = EMergerLodType.DefaultMerger;

		// Clamp Stuff
		public float percentageOfMeshes = 100;
		public float minimumSize = 0;

		// Lod Stuff
		public float lodPercentage = 0.0f;

		// Specific LOD Stuff
		public bool useSpecificLod = false;
		public int specificLodToUse = 0;

		// Statistics
		public MergerMaterial mergerMaterial;
		public int numberVerticesInLod;
		public int numberFacesInLod;
		public int numberObjects;
		public List<MergerObjectInfo> objects;

		// LOD Stuff - MergerStuff
		public List<Material> materialsToIgnore;

		// Specific Object
		public GameObject so_SpecificLodObject;
		public bool so_HideOriginalAfterMerger;

		// Specific Object Reset
		public bool so_ResetLocalCoordinates;

		#endregion

		#region Util Functions

		/// <summary>
		/// A specific LOD overrides the level bound to this entry.
		/// </summary>
		public int GetLodLevel { get { return (useSpecificLod ? specificLodToUse : lodLevel); } }

		public void CopyStatsAsNewMergerLod(MergerLOD mergerLod)
		{
			minimumSize = mergerLod.minimumSize;
			percentageOfMeshes = mergerLod.percentageOfMeshes;
			// The new level gets half the lodPercentage; for example, 0.4 becomes 0.2.
			lodPercentage = mergerLod.lodPercentage / 2;
		}

		#endregion

		#region Data Functions

		/// <summary>
		/// Only the checks for the current lodType run. Each failure goes through
		/// DisplayErrorDialog, which records Merger.ErrorMessage even when displayDialogue is
		/// false, and then returns false at once. The merge material is checked only when merging
		/// is turned on.
		/// </summary>
		public bool IsValid(Merger merger, bool displayDialogue = true)
		{
			// Check Data
			if (lodType == EMergerLodType.DefaultMerger)
			{
				// Check Materials To Ignore
				if (materialsToIgnore != null)
				{
					foreach (var mtl in materialsToIgnore)
					{
						if (mtl == null)
						{
							MergerFunctions.DisplayErrorDialog(merger, "Merger LOD", "A Material in 'Materials To Ignore' is NULL", "Ok", displayDialogue);
							return false;
						}
					}
				}

				// Check Merger Material 
				if (mergerMaterial.mergeMaterial && !mergerMaterial.IsValid(merger, displayDialogue))
					return false;
			}
			else if (lodType == EMergerLodType.SpecificObject)
			{
				// Verify Merger Grid
				if (merger.mergerGrid != null && merger.mergerGrid.gridType != EGridType.None)
				{
					MergerFunctions.DisplayErrorDialog(merger, "Merger LOD", "Grid does not support Specific Object LOD Type", "Ok", displayDialogue);
					return false;
				}

				// Verify Specific Objects
				if (so_SpecificLodObject == null)
				{
					MergerFunctions.DisplayErrorDialog(merger, "Merger LOD", "Specific Object is not assigned", "Ok", displayDialogue);
					return false;
				}
			}
			#region Amplify Impostors
			else if (lodType == EMergerLodType.AmplifyImpostor)
			{
				if (Application.isPlaying)
				{
					MergerFunctions.DisplayErrorDialog(merger, "Merger LOD", "Amplify Impostor can't be used at run-time", "Ok", displayDialogue);
					return false;
				}

				string errorMessage;
				if (!IsAmplifyImpostorsValid(merger, out errorMessage))
				{
					MergerFunctions.DisplayErrorDialog(merger, "Merger LOD", errorMessage, "Ok", displayDialogue);
					return false;
				}
			}
			#endregion

			return true;
		}

		public bool IsAmplifyImpostorsLinkValid(Merger merger, out string errorMessage)
		{
			errorMessage = "Amplify Impostors is not available.";
			return false;
		}

		public bool IsAmplifyImpostorsValid(Merger merger, out string errorMessage)
		{
			errorMessage = "Amplify Impostors is not available.";
			return false;
		}

		/// <summary>
		/// Statistics always use the ordered, percentage-clamped list, the same list that a clamped
		/// GetMergerObjects call returns.
		/// </summary>
		public void UpdateLODDataInfo(List<GameObject> objs)
		{
			// Data
			var list = MergerFunctions.GetMergerObjects(objs, materialsToIgnore,
				GetLodLevel, minimumSize, true, percentageOfMeshes, true);

			this.numberObjects = list.Count;

			// Calculate Vertices and Faces
			this.numberVerticesInLod = 0;
			this.numberFacesInLod = 0;

			for (int i = 0; i < list.Count; i++)
			{
				// Get Mesh Filter
				Mesh mesh;
				// Meshes come from the entry's GameObject: its MeshFilter first, otherwise its
				// SkinnedMeshRenderer.
				MeshFilter mf;
				if ((mf = list[i].gameObject.GetComponent<MeshFilter>()) != null)
					mesh = mf.sharedMesh;
				else
				{
					// Get Skinned Mesh Renderer
					var smr = list[i].gameObject.GetComponent<SkinnedMeshRenderer>();

					// Get Mesh
					mesh = smr.sharedMesh;
				}

				// Add Stuff
				this.numberVerticesInLod += mesh.vertexCount;
				// Mesh.triangles returns a new index array holding three entries per face; for
				// example, 36 indices count as 12 faces.
				this.numberFacesInLod += mesh.triangles.Length / 3;
			}
		}

		public List<MergerObjectInfo> GetMergerObjectsFull(List<GameObject> objs, bool orderList)
		{
			// The full list uses LOD 0, minimum size 0 and no percentage clamp; the strict size
			// test still drops zero-area objects.
			return MergerFunctions.GetMergerObjects(objs, materialsToIgnore,
				0, 0.0f, false, 100.0f, orderList);
		}

		public List<MergerObjectInfo> GetMergerObjects(List<GameObject> objs, bool clampToPercentage, bool orderList, int overrideLodLevel = -1)
		{
			// An override of -1 means no override, so the level falls back to GetLodLevel.
			int lodLevel = (overrideLodLevel != -1 ? overrideLodLevel : GetLodLevel);
			return MergerFunctions.GetMergerObjects(objs, materialsToIgnore,
				lodLevel, minimumSize, clampToPercentage, percentageOfMeshes, orderList);
		}

		#endregion

		#region Gizmos

		public void DrawGizmos(Merger merger)
		{
		}

		#endregion
	}
}
