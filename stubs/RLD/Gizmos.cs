// Stand-in for RLD's object selection gizmos (move/rotate/scale/box scale/universal/extrude) and RTFocusCamera, modified fork:
// plain data and events, nothing drawn. Drag() stands for a user's drag on a gizmo: it moves the selection and raises the drag events.
using UnityEngine;

namespace RLD
{
    public enum ObjectSelectionGizmoId { MoveGizmo, RotationGizmo, ScaleGizmo, BoxScaleGizmo, UniversalGizmo, ExtrudeGizmo }
    public enum GizmoSpace { Global, Local }
    public delegate void GizmoPostDragEndHandler(Gizmo gizmo, int handleId);
    public delegate void GizmoPostDragUpdateHandler(Gizmo gizmo, int handleId);

    public class Gizmo
    {
        public readonly ObjectSelectionGizmoId Id;
        public bool IsEnabled { get; private set; }
        public event GizmoPostDragUpdateHandler PostDragUpdate;
        public event GizmoPostDragEndHandler PostDragEnd;
        public Gizmo(ObjectSelectionGizmoId id) { Id = id; }
        public void SetEnabled(bool enabled) => IsEnabled = enabled;

        // Move/universal: translate by amount; rotation: rotate by amount (Euler degrees); scale/box scale/extrude: multiply local scale.
        public void Drag(Vector3 amount, int handleId = 0)
        {
            bool local = RTObjectSelectionGizmos.Get.TransformSpace == GizmoSpace.Local;
            foreach (var o in RTObjectSelection.Get.SelectedObjects)
            {
                var t = o.transform;
                switch (Id)
                {
                    case ObjectSelectionGizmoId.MoveGizmo: case ObjectSelectionGizmoId.UniversalGizmo:
                        t.position += local ? t.rotation * amount : amount; break;
                    case ObjectSelectionGizmoId.RotationGizmo:
                        t.rotation = local ? t.rotation * Quaternion.Euler(amount) : Quaternion.Euler(amount) * t.rotation; break;
                    default:
                        t.localScale = Vector3.Scale(t.localScale, amount); break;
                }
            }
            PostDragUpdate?.Invoke(this, handleId);
            PostDragEnd?.Invoke(this, handleId);
        }
    }

    public class RTObjectSelectionGizmos : MonoSingleton<RTObjectSelectionGizmos>
    {
        Gizmo[] gizmos;
        public GizmoSpace TransformSpace { get; private set; } = GizmoSpace.Global;
        public Gizmo GetGizmoById(ObjectSelectionGizmoId id)
        {
            if (gizmos == null)
            {
                gizmos = new Gizmo[6];
                for (int i = 0; i < gizmos.Length; i++) gizmos[i] = new Gizmo((ObjectSelectionGizmoId)i);
            }
            return gizmos[(int)id];
        }
        public void SetTransformSpace(GizmoSpace space) => TransformSpace = space;
    }

    public class FocusCameraSettings { public bool CanProcessInput = true; }

    public class RTFocusCamera : MonoSingleton<RTFocusCamera>
    {
        public FocusCameraSettings Settings = new FocusCameraSettings();
        // Puts the main camera back along its view direction so that the box fits.
        public void Focus(AABB box)
        {
            if (!box.IsValid || Camera.main == null) return;
            var t = Camera.main.transform;
            t.position = box.Center - t.forward * Mathf.Max(1f, box.Size.magnitude * 1.5f);
        }
    }
}
