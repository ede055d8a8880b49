// Stand-in for RLD's RTObjectSelection (modified fork): the selected objects, Changed and ManipSessionEnd events,
// click selection of what is drawn through Physics.RaycastAll, duplication, the world AABB, and the surface snap that Hotkeys.globalactivekey starts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RLD
{
    /// <summary>
    /// These args carry nothing in this stub, unlike RLD's, which list the objects that were
    /// selected and deselected.
    /// </summary>
    public class ObjectSelectionChangedEventArgs { }
    public delegate void ObjectSelectionChangedHandler(ObjectSelectionChangedEventArgs args);
    public enum ObjectSelectionManipSession { None, SurfaceSnap }
    public delegate void ObjectSelectionManipSessionEndHandler(ObjectSelectionManipSession session);
    public class ObjectSelectionSettings { public bool CanClickSelect = true; }
    public class ObjectSelectionDuplicationResult { public List<GameObject> DuplicateParents = new List<GameObject>(); }

    public struct AABB
    {
        public Vector3 Center, Size;
        public bool IsValid;
        public AABB(Vector3 center, Vector3 size) { Center = center; Size = size; IsValid = true; }
        public void Encapsulate(Bounds b)
        {
            if (!IsValid) { Center = b.center; Size = b.size; IsValid = true; return; }
            var me = new Bounds(Center, Size); me.Encapsulate(b); Center = me.center; Size = me.size;
        }
    }

    public class RTObjectSelection : MonoSingleton<RTObjectSelection>
    {
        readonly List<GameObject> selected = new List<GameObject>();
        public ObjectSelectionSettings Settings = new ObjectSelectionSettings();
        public event ObjectSelectionChangedHandler Changed;
        public event ObjectSelectionManipSessionEndHandler ManipSessionEnd;

        public List<GameObject> SelectedObjects { get { selected.RemoveAll(o => o == null); return new List<GameObject>(selected); } }
        public int NumSelectedObjects => SelectedObjects.Count;
        public bool IsObjectSelected(GameObject o) => selected.Contains(o);

        /// <summary>
        /// allowUndoRedo is ignored in this stub, so no selection change is ever recorded for undo,
        /// unlike RLD, which records one when it is true.
        /// </summary>
        public void SetSelectedObjects(List<GameObject> objects, bool allowUndoRedo = true)
        {
            var next = new List<GameObject>();
            foreach (var o in objects) if (o != null && !next.Contains(o)) next.Add(o);
            selected.RemoveAll(o => o == null);
            if (next.Count == selected.Count && next.TrueForAll(selected.Contains)) return;
            selected.Clear(); selected.AddRange(next);
            Changed?.Invoke(new ObjectSelectionChangedEventArgs());
        }

        public void ClearSelection(bool allowUndoRedo = true) => SetSelectedObjects(new List<GameObject>(), allowUndoRedo);

        // The selected objects whose parents are not selected, cloned beside their originals (same parent, place, name).
        public ObjectSelectionDuplicationResult Duplicate()
        {
            var result = new ObjectSelectionDuplicationResult();
            foreach (var o in SelectedObjects)
            {
                bool parentSelected = false;
                for (var p = o.transform.parent; p != null; p = p.parent) if (selected.Contains(p.gameObject)) parentSelected = true;
                if (parentSelected) continue;
                var copy = Instantiate(o);
                copy.name = o.name;
                copy.transform.SetParent(o.transform.parent, false);
                copy.transform.localPosition = o.transform.localPosition;
                copy.transform.localRotation = o.transform.localRotation;
                copy.transform.localScale = o.transform.localScale;
                result.DuplicateParents.Add(copy);
            }
            return result;
        }

        public AABB GetWorldAABB()
        {
            var box = new AABB();
            foreach (var o in SelectedObjects)
            {
                foreach (var r in o.GetComponentsInChildren<Renderer>()) box.Encapsulate(r.bounds);
                if (!box.IsValid) box = new AABB(o.transform.position, Vector3.zero);
            }
            return box;
        }

        void Update()
        {
            if (!Input.GetMouseButtonDown(0) || Camera.main == null || UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Hotkeys.globalactivekey != KeyCode.None && selected.Exists(o => o != null))
            {
                // Surface snap: the selection goes to the first surface under the mouse that is not part of it.
                Hotkeys.globalactivekey = KeyCode.None;
                var sel = SelectedObjects;
                var hits = Physics.RaycastAll(ray.origin, ray.direction, 1000f, ~0);
                System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                foreach (var hit in hits)
                {
                    bool own = false;
                    foreach (var o in sel) if (hit.collider.transform.IsChildOf(o.transform)) own = true;
                    if (own) continue;
                    foreach (var o in sel) o.transform.position = hit.point;
                    break;
                }
                ManipSessionEnd?.Invoke(ObjectSelectionManipSession.SurfaceSnap);
                return;
            }
            if (Settings.CanClickSelect && RTObjectSelectionGizmos.Existing != null && RTObjectSelectionGizmos.Existing.BeginDrag(ray)) return;
            if (!Settings.CanClickSelect) return;
            // RLD picks what is drawn: a collider with nothing drawn (the scene's floor) is clicked through
            var drawn = Physics.RaycastAll(ray.origin, ray.direction, 1000f, ~0).OrderBy(h => h.distance)
                .FirstOrDefault(h => h.collider.GetComponentInChildren<Renderer>() is Renderer r && r.enabled);
            if (drawn.collider != null) SetSelectedObjects(new List<GameObject> { drawn.collider.gameObject });
            else ClearSelection();
        }
    }
}
