using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
	public class MergerObjectInfo
	{
		public GameObject gameObject;
		public Renderer renderer;
		public MeshData mesh;
		public Material material;

		// Lightmap data
		public Rect lightmapUvRect;
		public int bakedLightmapIndex;
		public Vector4 bakedLightmapUvOffsetAndScale;

		/// <summary>
		/// The lightmap index and scale/offset are copied at construction, so later changes on the
		/// renderer are not seen. The UV rect starts as the full 0..1 square.
		/// </summary>
		public MergerObjectInfo(GameObject gameObject, Renderer renderer, MeshData mesh, Material material)
		{
			this.gameObject = gameObject;
			this.renderer = renderer;
			this.mesh = mesh;
			this.material = material;

			lightmapUvRect = new Rect(0, 0, 1, 1);

			// Get Baked Lightmap Data
			if (renderer != null)
			{
				bakedLightmapIndex = renderer.lightmapIndex;
				bakedLightmapUvOffsetAndScale = renderer.lightmapScaleOffset;
			}
		}

		#region Auxiliary Functions

		/// <summary>
		/// Splits the given Merger Objects into a list per unique material. 
		/// </summary>
		public static Dictionary<Material, List<MergerObjectInfo>> SplitListPerMaterial(List<MergerObjectInfo> objs)
		{
			// obj.material must be non-null, because Dictionary rejects null keys.
			var dict = new Dictionary<Material, List<MergerObjectInfo>>();

			// Separate into a list per material
			foreach (var obj in objs)
			{
				// Get Material
				var mat = obj.material;

				// If First Object With Material, Create List
				if (!dict.ContainsKey(mat))
					dict[mat] = new List<MergerObjectInfo>();

				// Add Object 
				dict[mat].Add(obj);
			}

			return dict;
		}

		/// <summary>
		/// Each object goes into the first existing group it fits in. An object over the limit
		/// still gets a group of its own, so a group can exceed maximumNumberVertices. With limit
		/// 100 and sizes 60, 50, 30, the groups are [60,30] and [50].
		/// </summary>
		public static List<List<MergerObjectInfo>> SplitObjectsToGroupsOfMaximumVertices(List<MergerObjectInfo> objs, int maximumNumberVertices)
		{
			var list = new List<List<MergerObjectInfo>>();
			var verticesCount = new List<int>();

			// Separate into a list per material
			foreach (var obj in objs)
			{
				// Check List With Fewest Vertices
				bool anyFitting = false;

				for (int i = 0; i < verticesCount.Count; i++)
				{
					// Check If Possible To Be Added
					if (verticesCount[i] + obj.mesh.vertexCount <= maximumNumberVertices)
					{
						// Add To List
						verticesCount[i] += obj.mesh.vertexCount;
						list[i].Add(obj);

						anyFitting = true;
						break;
					}
				}

				// Not Able To Fit In Any, Create New List
				if (!anyFitting)
				{
					var newList = new List<MergerObjectInfo>();
					newList.Add(obj);

					list.Add(newList);
					verticesCount.Add(obj.mesh.vertexCount);
				}
			}

			return list;
		}

		public static Dictionary<int, List<MergerObjectInfo>> SplitObjectsByBakedLightmapIndex(List<MergerObjectInfo> objs)
		{
			// All objects without a baked lightmap share one key, -1 in Unity.
			var dict = new Dictionary<int, List<MergerObjectInfo>>();

			// Separate into a list per baked lightmap index
			foreach (var obj in objs)
			{
				// If First Object With Index, Create List
				if (!dict.ContainsKey(obj.bakedLightmapIndex))
					dict[obj.bakedLightmapIndex] = new List<MergerObjectInfo>();

				// Add Object
				dict[obj.bakedLightmapIndex].Add(obj);
			}

			return dict;
		}

		#endregion
	}
}
