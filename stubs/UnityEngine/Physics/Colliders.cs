// Stand-in for Unity's colliders and PhysicMaterial (plain: each collider is a box in its local space for ray tests; world bounds from the transform, those of a sphere, capsule or mesh kept as they turn), written from this project's callers.
namespace UnityEngine
{
    public enum PhysicMaterialCombine { Average, Minimum, Multiply, Maximum }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
        public PhysicMaterialCombine frictionCombine, bounceCombine;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public float contactOffset = 0.01f;
        public PhysicMaterial material
        {
            // With a material set, this returns the shared one itself, unlike Unity, which hands
            // each collider its own copy, so edits here reach every collider sharing it.
            get { if (sharedMaterial == null) sharedMaterial = new PhysicMaterial("Default (Instance)"); return sharedMaterial; }
            set => sharedMaterial = value;
        }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb) return rb; } return null; }
        }
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        public virtual Bounds bounds
        {
            get
            {
                var lb = LocalBox; var t = transform;
                var b = new Bounds(t.TransformPoint(lb.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? lb.max.x : lb.min.x, (i & 2) != 0 ? lb.max.y : lb.min.y, (i & 4) != 0 ? lb.max.z : lb.min.z)));
                return b;
            }
        }

        /// <summary>
        /// Every shape clamps to its local box here, so a sphere or capsule gives a point on its
        /// box, not on its curved surface as in Unity.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 p)
        {
            var lb = LocalBox; var t = transform;
            var l = t.InverseTransformPoint(p);
            return t.TransformPoint(new Vector3(Mathf.Clamp(l.x, lb.min.x, lb.max.x), Mathf.Clamp(l.y, lb.min.y, lb.max.y), Mathf.Clamp(l.z, lb.min.z, lb.max.z)));
        }
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);

        /// <summary>
        /// Spheres, capsules and meshes are hit as their local boxes here, while Unity tests their
        /// real shapes.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => RayHit(ray.origin, ray.direction.normalized, out hit) && hit.distance <= maxDistance;

        // Slab test in the collider's local space; a ray starting inside the box does not hit it (as in Unity).
        internal bool RayHit(Vector3 origin, Vector3 dir, out RaycastHit hit)
        {
            hit = default;
            var t = transform; var lb = LocalBox;
            Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + dir) - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = lb.min[i], hi = lb.max[i];
                if (Mathf.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || float.IsInfinity(tmin)) return false;
            var n = Vector3.zero; n[axis] = d[axis] > 0 ? -1 : 1;
            hit.point = t.TransformPoint(o + d * tmin);
            hit.distance = Vector3.Distance(origin, hit.point);
            hit.normal = t.TransformDirection(n).normalized;
            hit.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2);
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2 * MaxScale(transform));
        internal static float MaxScale(Transform t) { var s = t.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        internal override Bounds LocalBox { get { var s = Vector3.one * radius * 2; s[direction] = Mathf.Max(height, radius * 2); return new Bounds(center, s); } }
        public override Bounds bounds
        {
            get
            {
                var a = Vector3.zero; a[direction] = Mathf.Max(0, height / 2 - radius);
                var b = new Bounds(transform.TransformPoint(center - a), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(center + a));
                b.Expand(radius * 2 * SphereCollider.MaxScale(transform));
                return b;
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        internal override Bounds LocalBox
        {
            get
            {
                var m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
                // A mesh collider without a mesh is a unit box here, while in Unity it collides
                // with nothing.
                return m != null && m.vertexCount > 0 ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }
        public override Bounds bounds
        {
            get
            {
                var m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null || m.vertexCount == 0) return base.bounds;
                var v = m.vertices; var b = new Bounds(transform.TransformPoint(v[0]), Vector3.zero);
                foreach (var p in v) b.Encapsulate(transform.TransformPoint(p));
                return b;
            }
        }
    }
}
