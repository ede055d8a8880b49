/*
 * Copies a stored lightmap index and scale-offset onto this object's Renderer when it awakes, in
 * edit mode as well as in play mode.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
	[ExecuteInEditMode]
	public class MergerManualLightmapSetup : MonoBehaviour
	{
		public int bakedLightmapIndex = -1;
		public Vector4 bakedLightmapScaleOffset = new Vector4(1, 1, 0, 0);

		void Awake()
		{
			var rend = GetComponent<Renderer>();

			if (rend != null)
			{
				rend.lightmapIndex = bakedLightmapIndex;
				rend.lightmapScaleOffset = bakedLightmapScaleOffset;
			}
		}
	}
}
