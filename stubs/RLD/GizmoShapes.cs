// Stand-in for the parts of RLD (modified fork) that the three gizmo border controllers in src/RLD use: their controller
// interfaces and data, a handle's shape visibility, and the 3D box and quad shapes with their maths (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace RLD
{
    public interface IGizmoQuad3DBorderController { void UpdateHandles(); void UpdateEpsilons(float zoomFactor); void UpdateTransforms(float zoomFactor); }
    public interface IGizmoCircle3DBorderController { void UpdateHandles(); void UpdateEpsilons(float zoomFactor); void UpdateTransforms(float zoomFactor); }
    public enum BoxFace { Front, Back, Left, Right, Top, Bottom }

    public static class Vector3Ex { public static Vector3 FromValue(float v) => new Vector3(v, v, v); }

    public class GizmoHandle
    {
        readonly Dictionary<int, bool> visible = new Dictionary<int, bool>();
        public void Set3DShapeVisible(int index, bool isVisible) => visible[index] = isVisible;
        public bool Is3DShapeVisible(int index) => visible.TryGetValue(index, out var v) && v;
    }

    public class BoxShape3D
    {
        public Vector3 Center, SizeEps;
        public Quaternion Rotation = Quaternion.identity;
        public float Width = 1, Height = 1, Depth = 1;
        public void AlignWidth(Vector3 axis) => Rotation = Quaternion.FromToRotation(Rotation * Vector3.right, axis) * Rotation;
        public void AlignHeight(Vector3 axis) => Rotation = Quaternion.FromToRotation(Rotation * Vector3.up, axis) * Rotation;
        public float GetSizeAlongDirection(Vector3 dir)
        {
            dir = dir.normalized;
            return Mathf.Abs(Vector3.Dot(Rotation * Vector3.right, dir)) * Width + Mathf.Abs(Vector3.Dot(Rotation * Vector3.up, dir)) * Height
                 + Mathf.Abs(Vector3.Dot(Rotation * Vector3.forward, dir)) * Depth;
        }
        Vector3 HalfOut(BoxFace face)
        {
            switch (face)
            {
                case BoxFace.Right: return Rotation * Vector3.right * (Width * 0.5f);
                case BoxFace.Left: return Rotation * Vector3.left * (Width * 0.5f);
                case BoxFace.Top: return Rotation * Vector3.up * (Height * 0.5f);
                case BoxFace.Bottom: return Rotation * Vector3.down * (Height * 0.5f);
                case BoxFace.Back: return Rotation * Vector3.forward * (Depth * 0.5f);
                default: return Rotation * Vector3.back * (Depth * 0.5f);
            }
        }
        public Vector3 GetFaceCenter(BoxFace face) => Center + HalfOut(face);
        public void SetFaceCenter(BoxFace face, Vector3 point) => Center = point - HalfOut(face);
    }

    public class QuadShape3D
    {
        public Vector3 Center;
        public Quaternion Rotation = Quaternion.identity;
        public float Width = 1, Height = 1;
        public Vector3 Right => Rotation * Vector3.right;
        public Vector3 Up => Rotation * Vector3.up;
        public Vector3 Normal => Rotation * Vector3.forward;
        // Top-left, top-right, bottom-right, bottom-left.
        public List<Vector3> GetCornerPoints()
        {
            Vector3 r = Right * (Width * 0.5f), u = Up * (Height * 0.5f);
            return new List<Vector3> { Center - r + u, Center + r + u, Center + r - u, Center - r - u };
        }
    }

    public class GizmoPlaneSlider3DSettings { public float BorderBoxHoverEps = 0.2f; }
    public class GizmoPlaneSlider3DLookAndFeel { public float BorderBoxHeight = 0.1f, BorderBoxDepth = 0.1f; }
    public class GizmoPlaneSlider3D
    {
        public GizmoPlaneSlider3DSettings Settings = new GizmoPlaneSlider3DSettings();
        public GizmoPlaneSlider3DLookAndFeel LookAndFeel = new GizmoPlaneSlider3DLookAndFeel();
    }

    public class GizmoPlaneSlider3DBorder
    {
        public bool IsVisible = true;
        public float BoxHeight = 0.1f, BoxDepth = 0.1f;
        public float GetRealBoxHeight(float zoomFactor) => BoxHeight * zoomFactor;
        public float GetRealBoxDepth(float zoomFactor) => BoxDepth * zoomFactor;
    }

    public class GizmoCircle3DBorderControllerData { public GizmoHandle TargetHandle = new GizmoHandle(); }

    public class GizmoQuad3DBorderControllerData
    {
        public GizmoHandle TargetHandle = new GizmoHandle();
        public GizmoPlaneSlider3D PlaneSlider = new GizmoPlaneSlider3D();
        public GizmoPlaneSlider3DBorder Border = new GizmoPlaneSlider3DBorder();
        public QuadShape3D TargetQuad = new QuadShape3D();
        public int BorderQuadIndex, TopBoxIndex = 1, RightBoxIndex = 2, BottomBoxIndex = 3, LeftBoxIndex = 4,
            TopLeftBoxIndex = 5, TopRightBoxIndex = 6, BottomRightBoxIndex = 7, BottomLeftBoxIndex = 8;
        public BoxShape3D TopBox = new BoxShape3D(), RightBox = new BoxShape3D(), BottomBox = new BoxShape3D(), LeftBox = new BoxShape3D(),
            TopLeftBox = new BoxShape3D(), TopRightBox = new BoxShape3D(), BottomRightBox = new BoxShape3D(), BottomLeftBox = new BoxShape3D();
    }
}
