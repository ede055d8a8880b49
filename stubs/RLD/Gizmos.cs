// Stand-in for RLD's object selection gizmos (move/rotate/scale/box scale/universal/extrude) and RTFocusCamera, modified fork:
// plain data and events, nothing drawn. A press on a selected object starts the drag of the gizmo that is on (RTObjectSelection
// asks before its click-select); each mouse move is a drag step, the release ends it. Hotkeys switch the gizmo that is on.
using System;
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

        // A drag step. Move/universal: translate by amount; rotation: rotate by amount (Euler degrees); scale/box scale/extrude: multiply local scale.
        internal void Drag(Vector3 amount)
        {
            foreach (var o in RTObjectSelection.Get.SelectedObjects)
            {
                var t = o.transform;
                switch (Id)
                {
                    case ObjectSelectionGizmoId.MoveGizmo: case ObjectSelectionGizmoId.UniversalGizmo: t.position += amount; break;
                    case ObjectSelectionGizmoId.RotationGizmo: t.rotation = Quaternion.Euler(amount) * t.rotation; break;
                    default: t.localScale = Vector3.Scale(t.localScale, amount); break;
                }
            }
            PostDragUpdate?.Invoke(this, 0);
        }

        internal void EndDrag() => PostDragEnd?.Invoke(this, 0);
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

        // The hotkeys, while a gizmo is on (none is in player mode) and not Hotkeys.disablehotkeys: W move, E rotation, R scale,
        // U universal; the others go off.
        static readonly KeyCode[] keys = { KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.None, KeyCode.U };
        Gizmo dragged;
        Vector3 lastmouse;
        float depth;
        bool moved;

        // A press on a selected object (or one of its parts) with a gizmo on: that gizmo's drag starts at the point pressed.
        internal bool BeginDrag(Ray ray)
        {
            GetGizmoById(ObjectSelectionGizmoId.MoveGizmo);
            Gizmo g = Array.Find(gizmos, x => x.IsEnabled);
            if (g == null || !Physics.Raycast(ray.origin, ray.direction, out RaycastHit h, 1000f, ~0)) return false;
            if (!RTObjectSelection.Get.SelectedObjects.Exists(o => h.collider.transform.IsChildOf(o.transform))) return false;
            dragged = g;
            lastmouse = Input.mousePosition;
            depth = Camera.main.WorldToScreenPoint(h.point).z;
            moved = false;
            return true;
        }

        // Each move of the mouse: move follows it at the depth pressed, rotation turns about the vertical by a degree a pixel
        // across, scale grows by 1% a pixel up. The release ends the drag (PostDragEnd when something moved).
        void Update()
        {
            if (dragged == null)
            {
                if (Hotkeys.disablehotkeys || !Array.Exists(gizmos ?? new Gizmo[0], x => x.IsEnabled))
                    return;
                for (int i = 0; i < keys.Length; i++)
                    if (keys[i] != KeyCode.None && Input.GetKeyDown(keys[i]))
                        for (int j = 0; j < keys.Length; j++) GetGizmoById((ObjectSelectionGizmoId)j).SetEnabled(i == j);
                return;
            }
            Vector3 m = Input.mousePosition, d = m - lastmouse;
            if (d != Vector3.zero && Camera.main != null)
            {
                Camera c = Camera.main;
                dragged.Drag(dragged.Id == ObjectSelectionGizmoId.MoveGizmo || dragged.Id == ObjectSelectionGizmoId.UniversalGizmo
                    ? c.ScreenToWorldPoint(new Vector3(m.x, m.y, depth)) - c.ScreenToWorldPoint(new Vector3(lastmouse.x, lastmouse.y, depth))
                    : dragged.Id == ObjectSelectionGizmoId.RotationGizmo ? new Vector3(0, d.x, 0) : Vector3.one * (1 + d.y / 100f));
                lastmouse = m;
                moved = true;
            }
            if (!Input.GetMouseButton(0))
            {
                if (moved) dragged.EndDrag();
                dragged = null;
            }
        }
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
