/*
 * Holds the settings that split a Merger's objects into spatial cells, plus the extents of the
 * objects last gathered. GetAvailableObjects fills the four extents fields as a side effect, so it
 * has to run before GetGridExtentsAndDivisions, SplitIntoGrid_ByType or the gizmo drawing read
 * them. Extents and divisions come either from the division counts or from a fixed cell size, in
 * local or global space. SplitIntoGrid then buckets each object by its position, and
 * DrawGridGizmos draws the same cells as lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
	[Serializable]
	public class MergerGrid
	{
		#region Grid_Internals

		public EGridType gridType = EGridType.None;

		// Grid Division Parameters
		public int gridDivisionsX = 1;
		public int gridDivisionsY = 1;
		public int gridDivisionsZ = 1;

		// Grid Fixed-Size Parameters
		public bool gridUseGlobalParameters = false;
		public bool gridUseLocalOrientation = true;
		public Vector3 gridWorldOffset = new Vector3(0, 0, 0);
		public Vector3 gridWorldSize = new Vector3(1, 1, 1);

		// Extents Used in Grid
		public Vector3 groupMinimumExtents_Global;
		public Vector3 groupMaximumExtents_Global;
		public Vector3 groupMinimumExtents_Local;
		public Vector3 groupMaximumExtents_Local;

		#endregion

		#region Data Functions

		public bool IsValid(Merger merger, bool displayDialogue = true)
		{
			return true;
		}

		public List<GameObject> GetAvailableObjects_NoPositions(Merger merger)
		{
			List<Vector3> p1; List<Vector3> p2;
			// Runs the same query as GetAvailableObjects but throws the position lists away; only
			// the extents fields are kept.
			return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(merger.raw,
				out p1, out p2,
				out groupMinimumExtents_Global, out groupMaximumExtents_Global,
				out groupMinimumExtents_Local, out groupMaximumExtents_Local);
		}

		public List<GameObject> GetAvailableObjects(Merger merger, out List<Vector3> globalPositions, out List<Vector3> localPositions)
		{
			return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(merger.raw, out globalPositions, out localPositions,
				out groupMinimumExtents_Global, out groupMaximumExtents_Global,
				out groupMinimumExtents_Local, out groupMaximumExtents_Local);
		}

		#endregion

		#region Split Into Grid

		public List<List<GameObject>> SplitIntoGrid_ByType(List<GameObject> objs, List<Vector3> globalPositions, List<Vector3> localPositions)
		{
			Vector3 minExtents, maxExtents, divisions;
			GetGridExtentsAndDivisions(out minExtents, out maxExtents, out divisions);
			// Local orientation pairs local positions with the local extents chosen above, so the
			// cell maths stays in one space.
			var pos = gridUseLocalOrientation ? localPositions : globalPositions;
			return SplitIntoGrid(objs, pos, divisions, minExtents, maxExtents);
		}

		public List<List<GameObject>> SplitIntoGrid(List<GameObject> objs, List<Vector3> positions, Vector3 divisions, Vector3 minExtents, Vector3 maxExtents)
		{
			// Get Number of Splits
			int gX = Mathf.Max((int) divisions.x, 1);
			int gY = Mathf.Max((int) divisions.y, 1);
			int gZ = Mathf.Max((int) divisions.z, 1);

			// Create Split Grid
			List<GameObject>[,,] gridObjects = new List<GameObject>[gX, gY, gZ];
			for (int x = 0; x < gX; x++)
				for (int y = 0; y < gY; y++)
					for (int z = 0; z < gZ; z++)
						gridObjects[x, y, z] = new List<GameObject>();

			// Adjust Maximum Extents To Account For Rounding Errors On Edges
			maxExtents += new Vector3(0.01f, 0.01f, 0.01f);

			// Get Size
			var delta = maxExtents - minExtents;

			// Split Objects
			int objCount = objs.Count;
			// Each axis index is floor((p - min) * cells / span), where span includes the 0.01
			// padding on maxExtents. For example, extents 0 to 10 with 2 cells span 10.01, so x 10
			// gives floor(20/10.01) = 1 and x 5 gives 0; without the padding, x 10 would index
			// cell 2, past the end.
			for (int i = 0; i < objCount; i++)
			{
				// The positions list must line up index for index with objs.
				var pos = positions[i];

				// Get Where Should Be Placed
				int x = Mathf.FloorToInt((pos.x - minExtents.x) * gX / delta.x);
				int y = Mathf.FloorToInt((pos.y - minExtents.y) * gY / delta.y);
				int z = Mathf.FloorToInt((pos.z - minExtents.z) * gZ / delta.z);

				// Place In Grid
				gridObjects[x, y, z].Add(objs[i]);
			}

			// Make Into One Big List
			var list = new List<List<GameObject>>();
			// Empty cells are left out, and the rest come out in x, then y, then z order.
			for (int x = 0; x < gX; x++)
				for (int y = 0; y < gY; y++)
					for (int z = 0; z < gZ; z++)
						if (gridObjects[x, y, z].Count > 0)
							list.Add(gridObjects[x, y, z]);

			return list;
		}

		#endregion

		#region Get Extents

		public Vector3 GetGridDivisions(Vector3 offset, Vector3 length, Vector3 min, Vector3 max, out Vector3 newMin, out Vector3 newMax)
		{
			// The cell size is at least 1 on each axis.
			length.x = Mathf.Max(length.x, 1);
			length.y = Mathf.Max(length.y, 1);
			length.z = Mathf.Max(length.z, 1);

			newMin = min - offset;
			var newLength = max - newMin;

			// The counts round up so the cells cover the whole span. For example, zero offset,
			// size 4, min 0 and max 10 on x gives ceil(10/4) = 3 cells and a new max of 12.
			newLength.x = Mathf.CeilToInt(newLength.x / length.x);
			newLength.y = Mathf.CeilToInt(newLength.y / length.y);
			newLength.z = Mathf.CeilToInt(newLength.z / length.z);

			newMax = newMin + Vector3.Scale(length, newLength);

			return newLength;
		}

		public void GetGridExtentsAndDivisions(out Vector3 minExtents, out Vector3 maxExtents, out Vector3 divisions)
		{
			// Type None keeps the whole extents as a single cell.
			minExtents = gridUseLocalOrientation ? groupMinimumExtents_Local : groupMinimumExtents_Global;
			maxExtents = gridUseLocalOrientation ? groupMaximumExtents_Local : groupMaximumExtents_Global;
			divisions = new Vector3(1, 1, 1);

			// Get Grid Divisions
			if (gridType == EGridType.Divisions)
			{
				// Get Divisions
				divisions = new Vector3(gridDivisionsX, gridDivisionsY, gridDivisionsZ);
			}
			// Get Fixed-Size
			else if (gridType == EGridType.FixedSize)
			{
				// Get Parameters
				var offset = gridUseGlobalParameters ? MergerGlobalOptions.Options.gridGlobalOffset : gridWorldOffset;
				// Offset and size come from the global options or from this grid. The current
				// extents then go to GetGridDivisions by value, so its out parameters can replace
				// them with the fixed-size grid's bounds.
				var size = gridUseGlobalParameters ? MergerGlobalOptions.Options.gridGlobalLength : gridWorldSize;

				// Get Extents & Grid
				divisions = GetGridDivisions(offset, size, minExtents, maxExtents, out minExtents, out maxExtents);
			}
		}

		#endregion

		#region Gizmos

		public void DrawGridGizmos(Transform transf, bool forceDraw = false)
		{
			Vector3 minExtents, maxExtents, divisions;
			// The grid is drawn only for a type other than None, and only when the global preview
			// option or forceDraw is on.
			if (gridType != EGridType.None && (MergerGlobalOptions.Options.drawGridPreview || forceDraw))
			{
				GetGridExtentsAndDivisions(out minExtents, out maxExtents, out divisions);
				DrawGridDivisions(transf, minExtents, maxExtents, divisions);
			}	
		}

		/// <summary>
		/// The loops run with &lt;= so that lines are drawn on both outer faces as well as between
		/// cells.
		/// </summary>
		public void DrawGridDivisions(Transform transf, Vector3 min, Vector3 max, Vector3 divisions)
		{
			DrawGridGizmoLineDelegate drawFunc;

			// Get Appropriate Function
			if (gridUseLocalOrientation)
				drawFunc = DrawGridGizmoLine_Local;
			else
				drawFunc = DrawGridGizmoLine_Global;

			// Get Length Of Grid
			var length = max - min;

			// Draw X
			for (int z = 0; z <= divisions.x; z++)
				for (int y = 0; y <= divisions.y; y++)
				{
					var l1 = length.x * z / divisions.x;
					var l2 = length.y * y / divisions.y;

					drawFunc(transf, min + new Vector3(l1, l2, 0), min + new Vector3(l1, l2, length.z));
				}

			// Draw Y
			for (int x = 0; x <= divisions.x; x++)
				for (int z = 0; z <= divisions.z; z++)
				{
					var l1 = length.x * x / divisions.x;
					var l2 = length.z * z / divisions.z;

					drawFunc(transf, min + new Vector3(l1, 0, l2), min + new Vector3(l1, length.y, l2));
				}

			// Draw Z
			for (int y = 0; y <= divisions.y; y++)
				for (int x = 0; x <= divisions.z; x++)
				{
					var l1 = length.y * y / divisions.y;
					var l2 = length.z * x / divisions.z;

					drawFunc(transf, min + new Vector3(0, l1, l2), min + new Vector3(length.x, l1, l2));
				}
		}

		private delegate void DrawGridGizmoLineDelegate(Transform transf, Vector3 from, Vector3 to);

		/// <summary>
		/// Local grids are expressed in transf's space, so their endpoints go through
		/// TransformPoint before drawing.
		/// </summary>
		private void DrawGridGizmoLine_Local(Transform transf, Vector3 from, Vector3 to)
		{
			Gizmos.DrawLine(transf.TransformPoint(from), transf.TransformPoint(to));
		}

		private void DrawGridGizmoLine_Global(Transform transf, Vector3 from, Vector3 to)
		{
			Gizmos.DrawLine(from, to);
		}

		#endregion
	}
}
