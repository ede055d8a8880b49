/*
 * Builds a hidden cube child and resizes it to one cell of the parent Merger's grid.
 * SetupBoundingBoxMeshRender has to run first, because UpdateBoundingBox writes to the cube
 * without creating it.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
	public class MergerBoundingBoxVisualizer : MonoBehaviour
	{
		public GameObject boundingBox;

		#region General

		public void SetupBoundingBoxMeshRender()
		{
			// Create Bounding Box
			if (boundingBox == null)
			{
				// The cube is created only once; later calls keep the existing one, which starts
				// inactive.
				boundingBox = GameObject.CreatePrimitive(PrimitiveType.Cube);
				boundingBox.name = "Bounding Box";

				TransformFunctions.SetCleanParent(boundingBox.transform, transform);
				boundingBox.SetActive(false);
			}
		}

		public void UpdateBoundingBox()
		{
			// Get Merger
			var merger = transform.GetComponentInParent<Merger>();
			if (merger != null)
				UpdateBoundingBox(merger, true);
		}

		public void UpdateBoundingBox(Merger merger, bool callUpdateLodStats = false)
		{
			// Update LOD Stats
			if (callUpdateLodStats)
				merger.UpdateLODStats();

			// Create Bounding Box Around Grid
			if (merger.mergerGrid != null)
			{
				// Get Length
				Vector3 minExtents, maxExtents, divisions;
				merger.mergerGrid.GetGridExtentsAndDivisions(out minExtents, out maxExtents, out divisions);
				var length = maxExtents - minExtents;

				// The cube primitive is one unit wide, so dividing the grid's span by the
				// divisions gives the scale of one cell. For example, x from 0 to 10 with 2
				// divisions gives 5, and the centre computed below becomes 2.5, the middle of the
				// first cell.
				length.x /= divisions.x;
				length.y /= divisions.y;
				length.z /= divisions.z;

				var pos = minExtents + length / 2;

				boundingBox.transform.localScale = length;

				// Local Coordinates
				if (merger.mergerGrid.gridUseLocalOrientation)
				{
					boundingBox.transform.localPosition = pos;
					boundingBox.transform.localRotation = Quaternion.identity;
				}
				// Global Coordinates
				else
				{
					boundingBox.transform.position = pos;
					boundingBox.transform.rotation = Quaternion.identity;
				}
			}
		}

		#endregion
	}
}
