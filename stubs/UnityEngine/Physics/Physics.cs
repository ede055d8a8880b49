// Stand-in for Unity's UnityEngine.Physics (plain: ray and bounds tests, velocity integration, trigger/collision messages; no physics engine), written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [System.Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Vector3 relativeVelocity, impulse;
        public ContactPoint[] contacts = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int i) => contacts[i];
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int NameToLayer(string n) => System.Array.IndexOf(names, n);
        public static int GetMask(params string[] layers) { int m = 0; foreach (var l in layers) { int i = NameToLayer(l); if (i >= 0) m |= 1 << i; } return m; }
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
    }

    public static partial class Physics
    {
        public static bool autoSimulation = true;
        public static bool queriesHitTriggers = true;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;

        public static void Simulate(float step) => PhysicsWorld.Step(step);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default; bool any = false;
            foreach (var h in RaycastAll(origin, direction, maxDistance, layerMask, q))
                if (!any || h.distance < hit.distance) { hit = h; any = true; }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, q);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<RaycastHit>();
            direction = direction.normalized;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in PhysicsWorld.Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                if (c.RayHit(origin, direction, out var h) && h.distance <= maxDistance) list.Add(h);
            }
            return list.ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (var c in PhysicsWorld.Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.bounds.SqrDistance(position) <= radius * radius)) list.Add(c);
            return list.ToArray();
        }
    }

    internal static class PhysicsWorld
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in GameObject.all.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.GetComponents<Collider>()) if (c.enabled) list.Add(c);
            return list;
        }

        internal static void Step(float dt)
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody>();
                if (rb) rb.Integrate(dt);
                foreach (var j in go.GetComponents<Joint>()) if (j) j.Step(dt);
            }
            Contacts();
        }

        static void Contacts()
        {
            var cols = Colliders();
            var b = new Bounds[cols.Count];
            for (int i = 0; i < cols.Count; i++) b[i] = cols[i].bounds;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], c = cols[j];
                    Rigidbody ra = a.attachedRigidbody, rc = c.attachedRigidbody;
                    if ((ra == null && rc == null) || (ra != null && ra == rc) || Jointed(ra, rc) || Jointed(rc, ra) || !b[i].Intersects(b[j])) continue;
                    var key = a.id < c.id ? (a, c) : (c, a);
                    now.Add(key);
                    Send(key, touching.Contains(key) ? "Stay" : "Enter");
                }
            foreach (var key in touching)
                if (!now.Contains(key) && key.Item1 && key.Item2) Send(key, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Jointed(Rigidbody a, Rigidbody b)
        {
            if (a == null || b == null) return false;
            foreach (var j in a.GetComponents<Joint>()) if (j.connectedBody == b && !j.enableCollision) return true;
            return false;
        }

        static void Send((Collider, Collider) k, string phase)
        {
            bool trig = k.Item1.isTrigger || k.Item2.isTrigger;
            Tell(k.Item1, k.Item2, trig, phase);
            Tell(k.Item2, k.Item1, trig, phase);
        }

        static void Tell(Collider self, Collider other, bool trig, string phase)
        {
            object arg = other;
            if (!trig)
            {
                Vector3 p = other.ClosestPoint(self.bounds.center);
                Vector3 v = (other.attachedRigidbody ? other.attachedRigidbody.velocity : Vector3.zero) - (self.attachedRigidbody ? self.attachedRigidbody.velocity : Vector3.zero);
                arg = new Collision { collider = other, relativeVelocity = v, contacts = new[] { new ContactPoint { point = p, normal = (self.bounds.center - p).normalized, thisCollider = self, otherCollider = other } } };
            }
            string msg = (trig ? "OnTrigger" : "OnCollision") + phase;
            if (!self || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
