/*
 * Lays out a quad's border as eight boxes, four square corner boxes and four edge boxes filling
 * the gaps between them, each with its height along the quad normal. UpdateHandles shows or hides
 * all eight together with the border, UpdateEpsilons scales their hover tolerance by zoom, and
 * UpdateTransforms sizes and places them. All state lives in the shared data object. Edge boxes
 * are placed from corner-box faces, so corner boxes must be positioned first.
 */
using UnityEngine;

namespace RLD
{
	public class GizmoBoxQuad3DBorderController : GizmoQuad3DBorderController
	{
		public GizmoBoxQuad3DBorderController(GizmoQuad3DBorderControllerData data) : base(data)
		{
		}

		/// <summary>
		/// The eight boxes follow Border.IsVisible, while the shape at BorderQuadIndex is hidden in
		/// both branches.
		/// </summary>
		public override void UpdateHandles()
		{
			var th = _data.TargetHandle;

			if (_data.Border.IsVisible)
			{
				th.Set3DShapeVisible(_data.TopBoxIndex   , true);
				th.Set3DShapeVisible(_data.RightBoxIndex , true);
				th.Set3DShapeVisible(_data.BottomBoxIndex, true);
				th.Set3DShapeVisible(_data.LeftBoxIndex  , true);

				th.Set3DShapeVisible(_data.TopLeftBoxIndex    , true);
				th.Set3DShapeVisible(_data.TopRightBoxIndex   , true);
				th.Set3DShapeVisible(_data.BottomRightBoxIndex, true);
				th.Set3DShapeVisible(_data.BottomLeftBoxIndex , true);
			}
			else
			{
				th.Set3DShapeVisible(_data.TopBoxIndex   , false);
				th.Set3DShapeVisible(_data.RightBoxIndex , false);
				th.Set3DShapeVisible(_data.BottomBoxIndex, false);
				th.Set3DShapeVisible(_data.LeftBoxIndex  , false);

				th.Set3DShapeVisible(_data.TopLeftBoxIndex    , false);
				th.Set3DShapeVisible(_data.TopRightBoxIndex   , false);
				th.Set3DShapeVisible(_data.BottomRightBoxIndex, false);
				th.Set3DShapeVisible(_data.BottomLeftBoxIndex , false);
			}

			th.Set3DShapeVisible(_data.BorderQuadIndex, false);
		}

		public override void UpdateEpsilons(float zoomFactor)
		{
			// Hover tolerance grows linearly with zoom, e.g. BorderBoxHoverEps 0.1 at zoomFactor 2
			// gives 0.2 for every box.
			var eps = Vector3Ex.FromValue(_data.PlaneSlider.Settings.BorderBoxHoverEps * zoomFactor);

			_data.TopLeftBox.SizeEps     = eps;
			_data.TopRightBox.SizeEps    = eps;
			_data.BottomRightBox.SizeEps = eps;
			_data.BottomLeftBox.SizeEps  = eps;

			_data.TopBox.SizeEps    = eps;
			_data.BottomBox.SizeEps = eps;
			_data.LeftBox.SizeEps   = eps;
			_data.RightBox.SizeEps  = eps;
		}

		public override void UpdateTransforms(float zoomFactor)
		{
			var lnf = _data.PlaneSlider.LookAndFeel;

			Vector3 right  = _data.TargetQuad.Right;
			Vector3 up     = _data.TargetQuad.Up;
			Vector3 normal = _data.TargetQuad.Normal;

			var quadWidth  = _data.TargetQuad.Width;
			var quadHeight = _data.TargetQuad.Height;

			// Indices 0 to 3 are taken as top-left, top-right, bottom-right and bottom-left.
			var corners = _data.TargetQuad.GetCornerPoints();

			var tlCorner = corners[0];
			var trCorner = corners[1];
			var brCorner = corners[2];
			var blCorner = corners[3];
		
			var boxHeight = _data.Border.GetRealBoxHeight(zoomFactor);
			var boxDepth  = _data.Border.GetRealBoxDepth(zoomFactor);

			// Setup corner boxes
			var tlBox = _data.TopLeftBox;

			// Height runs along the quad normal and width along quad right; width and depth both
			// get boxDepth, so the box is square in the quad plane.
			tlBox.AlignHeight(normal);
			tlBox.AlignWidth(right);
		
			tlBox.Width  = boxDepth;
			tlBox.Height = boxHeight;
			tlBox.Depth  = boxDepth;
		
			// Pins the left face to the corner, lowered by half the box's extent along up so its
			// top lines up with the quad's top edge.
			tlBox.SetFaceCenter(BoxFace.Left, tlCorner - up * tlBox.GetSizeAlongDirection(up) * 0.5f);

			var trBox = _data.TopRightBox;

			trBox.AlignHeight(normal);
			trBox.AlignWidth(right);

			trBox.Width  = boxDepth;
			trBox.Height = boxHeight;
			trBox.Depth  = boxDepth;

			trBox.SetFaceCenter(BoxFace.Right, trCorner - up * trBox.GetSizeAlongDirection(up) * 0.5f);

			var brBox = _data.BottomRightBox;

			brBox.AlignHeight(normal);
			brBox.AlignWidth(right);

			brBox.Width  = boxDepth;
			brBox.Height = boxHeight;
			brBox.Depth  = boxDepth;

			brBox.SetFaceCenter(BoxFace.Right, brCorner + up * brBox.GetSizeAlongDirection(up) * 0.5f);

			var blBox = _data.BottomLeftBox;

			blBox.AlignHeight(normal);
			blBox.AlignWidth(right);

			blBox.Width  = boxDepth;
			blBox.Height = boxHeight;
			blBox.Depth  = boxDepth;

			blBox.SetFaceCenter(BoxFace.Left, blCorner + up * blBox.GetSizeAlongDirection(up) * 0.5f);

			var topBox = _data.TopBox;

			topBox.AlignHeight(normal);
			topBox.AlignWidth(right);

			// Spans the gap between the two top corners, e.g. quadWidth 10 with corner extent 0.5
			// gives 9, starting at the top-left box's right face.
			topBox.Width  = quadWidth - 2f * tlBox.GetSizeAlongDirection(right);
			topBox.Height = boxHeight;
			topBox.Depth  = boxDepth;

			topBox.SetFaceCenter(BoxFace.Left, tlBox.GetFaceCenter(BoxFace.Right));

			var rightBox = _data.RightBox;

			rightBox.AlignHeight(normal);
			// Side boxes align width with up, so their length runs along the quad height, minus
			// both corners.
			rightBox.AlignWidth(up);

			rightBox.Width  = quadHeight - 2f * trBox.GetSizeAlongDirection(up);
			rightBox.Height = boxHeight;
			rightBox.Depth  = boxDepth;

			rightBox.SetFaceCenter(BoxFace.Right, trBox.GetFaceCenter(BoxFace.Back));

			var bottomBox = _data.BottomBox;

			bottomBox.AlignHeight(normal);
			bottomBox.AlignWidth(right);

			bottomBox.Width  = quadWidth - 2f * brBox.GetSizeAlongDirection(right);
			bottomBox.Height = boxHeight;
			bottomBox.Depth  = boxDepth;

			// Anchored to the bottom-left box, though the width uses the bottom-right box; both
			// corner boxes get the same sizes.
			bottomBox.SetFaceCenter(BoxFace.Left, blBox.GetFaceCenter(BoxFace.Right));

			var leftBox = _data.LeftBox;

			leftBox.AlignHeight(normal);
			leftBox.AlignWidth(up);

			leftBox.Width  = quadHeight - 2f * tlBox.GetSizeAlongDirection(up);
			leftBox.Height = boxHeight;
			leftBox.Depth  = boxDepth;

			leftBox.SetFaceCenter(BoxFace.Right, tlBox.GetFaceCenter(BoxFace.Back));
		}
	}

}
