// Stand-in for Unity's UnityEngine.Physics (plain, colliders by their bounds: ray and bounds tests; gravity, forces through joints, rolling wheels, contacts that push out, a pushed box that tips over about what it stands on; trigger/collision messages; no physics engine), written from this project's callers.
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
            // The query's trigger setting is ignored here, so triggers always count, unlike Unity;
            // a collider counts when its bounds come within radius, not its real shape.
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

        // One step: forces through joints to the body they are fixed to, gravity and forces, wheels rolling their body,
        // the joints, the messages of what overlaps, then each free body pushed out of what it went into, and a box tipping
        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>(); var joints = new List<Joint>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody>();
                if (rb) bodies.Add(rb);
                foreach (var j in go.GetComponents<Joint>()) if (j) joints.Add(j);
            }
            var mass = new Dictionary<Rigidbody, float>();
            foreach (var rb in bodies)
            {
                rb.lastForce = rb.force + rb.impulse / dt; rb.lastTorque = rb.torque + rb.angImpulse / dt;
                rb.root = RootOf(rb);
            }
            foreach (var rb in bodies)
            {
                mass[rb.root] = (mass.TryGetValue(rb.root, out var m) ? m : 0) + rb.mass;
                if (rb.root != rb) rb.PassTo(rb.root);
            }
            var solids = Solids();
            foreach (var rb in bodies)
                if (rb.root == rb)
                {
                    rb.Accelerate(dt, mass[rb]);
                    if (!rb.isKinematic) Roll(rb, joints, solids);
                    rb.Move(dt);
                }
            foreach (var j in joints) if (j) j.Step(dt);
            Contacts();
            Separate(bodies, dt);
            foreach (var rb in bodies) Tip(rb, dt);
        }

        // The body that a body's joints fix it to, through a chain of joints
        static Rigidbody RootOf(Rigidbody rb)
        {
            for (int n = 0; n < 8; n++)
            {
                Rigidbody next = null;
                foreach (var j in rb.GetComponents<Joint>())
                    if (j && j.connectedBody && j.connectedBody != rb && j.connectedBody.gameObject.activeInHierarchy) { next = j.connectedBody; break; }
                if (next == null) break;
                rb = next;
            }
            return rb;
        }
        static Rigidbody RootOf(Collider c) { var rb = c.attachedRigidbody; return rb ? (rb.root ? rb.root : rb) : null; }

        class Solid { public Collider c; public Bounds b; public Rigidbody root; }
        static List<Solid> Solids()
        {
            var list = new List<Solid>();
            foreach (var c in Colliders()) if (!c.isTrigger) list.Add(new Solid { c = c, b = c.bounds, root = RootOf(c) });
            return list;
        }

        // Motorised hinge wheels that touch a surface move their body along the ground: each its centre at the wheel's
        // radius times its angular speed; the body takes their mean speed and the turn that their differences give
        static void Roll(Rigidbody rb, List<Joint> joints, List<Solid> solids)
        {
            Vector3 n = Physics.gravity == Vector3.zero ? Vector3.up : -Physics.gravity.normalized;
            var ps = new List<Vector3>(); var vs = new List<Vector3>();
            foreach (var j in joints)
            {
                if (!j || !(j is HingeJoint h) || !h.useMotor) continue;
                var wb = j.GetComponent<Rigidbody>(); var wc = j.GetComponent<Collider>();
                if (!wb || wb.root != rb || !wc || !wc.enabled || wc.isTrigger) continue;
                Bounds b = wc.bounds, near = b; near.Expand(0.05f);
                if (!solids.Exists(s => s.root != rb && s.b.Intersects(near))) continue;
                ps.Add(b.center);
                // Wheel speed is the motor's target velocity times the wheel's vertical half
                // extent, set straight onto the body; Unity instead drives the wheel with the
                // motor's force and lets friction move the body.
                vs.Add(Vector3.Cross(j.transform.TransformDirection(j.axis).normalized, n) * (h.motor.targetVelocity * Mathf.Deg2Rad * b.extents.y));
            }
            if (ps.Count == 0) return;
            Vector3 pm = Vector3.zero, vm = Vector3.zero;
            for (int i = 0; i < ps.Count; i++) { pm += ps[i] / ps.Count; vm += vs[i] / ps.Count; }
            float num = 0, den = 0;
            for (int i = 0; i < ps.Count; i++)
            {
                Vector3 d = Vector3.ProjectOnPlane(ps[i] - pm, n);
                num += Vector3.Dot(Vector3.Cross(d, vs[i] - vm), n); den += d.sqrMagnitude;
            }
            rb.velocity = Vector3.ProjectOnPlane(vm, n) + n * Vector3.Dot(rb.velocity, n);
            rb.angularVelocity = den > 1e-6f ? n * (num / den) : Vector3.zero;
        }

        // A free body that went into another collider is pushed out the shortest way (half of it each if the other is
        // a free body too) and loses its speed into the surface; on what bears it, friction (0.6 g) slows its sliding and turning
        static void Separate(List<Rigidbody> bodies, float dt)
        {
            var solids = Solids();
            foreach (var rb in bodies) rb.bearing = false;
            foreach (var rb in bodies)
            {
                if (rb.root != rb || rb.isKinematic) continue;
                foreach (var a in solids)
                {
                    if (a.root != rb) continue;
                    foreach (var o in solids)
                    {
                        // Overlaps are pushed out along a world axis of the bounds, while Unity
                        // pushes along the contact normal of the real shapes.
                        if (o.root == rb || !a.b.Intersects(o.b)) continue;
                        Vector3 push = Vector3.zero; float best = float.MaxValue;
                        for (int i = 0; i < 3; i++)
                        {
                            float up = o.b.max[i] - a.b.min[i], down = a.b.max[i] - o.b.min[i];
                            if (up < best) { best = up; push = Vector3.zero; push[i] = up; }
                            if (down < best) { best = down; push = Vector3.zero; push[i] = -down; }
                        }
                        if (best <= 0) continue;
                        Rigidbody other = o.root != null && !o.root.isKinematic ? o.root : null;
                        if (other) push *= 0.5f;
                        Vector3 at = (Vector3.Max(a.b.min, o.b.min) + Vector3.Min(a.b.max, o.b.max)) / 2;   // the middle of what overlaps
                        Move(solids, rb, push, at, dt);
                        if (other) Move(solids, other, -push, at, dt);
                    }
                }
            }
        }

        static void Move(List<Solid> solids, Rigidbody rb, Vector3 push, Vector3 at, float dt)
        {
            rb.transform.position += push;
            foreach (var s in solids) if (s.root == rb) s.b.center += push;
            Vector3 n = push.normalized;
            float into = Vector3.Dot(rb.velocity, n);
            if (into < 0) rb.velocity -= n * into;
            if (Mathf.Abs(Vector3.Dot(n, Physics.gravity.normalized)) < 0.5f) { rb.shove += push * rb.mass / dt; rb.shoveat = at; }
            if (Vector3.Dot(n, Physics.gravity) >= 0) return;
            rb.bearing = true;
            // Friction is a fixed 0.6 here, whatever PhysicMaterial the colliders have, unlike
            // Unity, which combines their materials.
            float slow = 0.6f * Physics.gravity.magnitude * dt;
            Vector3 vt = Vector3.ProjectOnPlane(rb.velocity, n);
            rb.velocity -= vt.magnitude > slow ? vt.normalized * slow : vt;
            rb.angularVelocity = rb.angularVelocity.magnitude > slow ? rb.angularVelocity - rb.angularVelocity.normalized * slow : Vector3.zero;
        }

        // A free body of one box that stands on something tips about what it stands on (p: its lowest edge or corner; on a
        // face, the face's edge toward a push, else the point under its centre of mass): a sideways push above p turns it
        // (lever × impulse, no more impulse than friction holds the foot with, over its inertia about an edge: 4/3 m r²), as
        // gravity does once its centre of mass is past p; on a face it does not turn into the face, and it lands flat
        static void Tip(Rigidbody rb, float dt)
        {
            Vector3 j = rb.shove; rb.shove = Vector3.zero;
            var box = rb.GetComponent<BoxCollider>();
            // Only a free body made of one box collider turns from pushes and gravity here; Unity
            // turns any body with free rotation through its inertia tensor.
            if (rb.root != rb || rb.isKinematic || rb.freezeRotation || (rb.constraints & (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ)) != 0
                || !box || !box.enabled || box.isTrigger || rb.GetComponentsInChildren<Collider>().Length != 1) { rb.tipw = Vector3.zero; return; }
            if (!rb.bearing) { rb.pivot = rb.centerOfMass; return; }
            Vector3 up = -Physics.gravity.normalized, com = rb.worldCenterOfMass, pl = Vector3.zero;
            Transform t = box.transform; Bounds lb = box.LocalBox;
            j = Vector3.ProjectOnPlane(j, up);
            bool[] flat = new bool[3]; int k = 0, edges = 0; float most = -1;
            for (int i = 0; i < 3; i++)
            {
                Vector3 e = Vector3.zero; e[i] = lb.size[i];
                float h = Vector3.Dot(t.TransformVector(e), up), d = Mathf.Abs(Vector3.Dot(t.TransformDirection(e.normalized), up));
                if (d > most) { most = d; k = i; }
                flat[i] = Mathf.Abs(h) < 0.001f;
                pl[i] = flat[i] ? lb.center[i] : h > 0 ? lb.min[i] : lb.max[i];
                if (!flat[i]) edges++;
            }
            Vector3 q = t.InverseTransformPoint(com - up * Vector3.Dot(com - t.TransformPoint(pl), up));   // under the centre of mass
            for (int i = 0; i < 3; i++)
                if (flat[i])
                {
                    Vector3 e = Vector3.zero; e[i] = 1;
                    float toward = Vector3.Dot(t.TransformDirection(e), j);
                    pl[i] = Mathf.Abs(toward) > 1e-6f ? (toward > 0 ? lb.max[i] : lb.min[i]) : Mathf.Clamp(q[i], lb.min[i], lb.max[i]);
                }
            Vector3 p = t.TransformPoint(pl), r = com - p;
            if (r.sqrMagnitude < 1e-8f) { rb.tipw = Vector3.zero; return; }
            float hold = 0.6f * rb.mass * Physics.gravity.magnitude * dt;
            if (j.magnitude > hold) j = j.normalized * hold;
            Vector3 w = Vector3.ProjectOnPlane(rb.tipw + (Vector3.Cross(rb.shoveat - p, j) + Vector3.Cross(r, rb.mass * Physics.gravity) * dt) / (4f / 3 * rb.mass * r.sqrMagnitude), up);
            if (edges == 1 && Vector3.Dot(Vector3.Cross(w, r), up) <= 0) w = Vector3.zero;   // on a face: not into it
            Vector3 ak = Vector3.zero; ak[k] = 1; ak = t.TransformDirection(ak);
            if (Vector3.Dot(ak, up) < 0) ak = -ak;   // the axis of the face nearest to lying flat
            if (Vector3.Dot(Vector3.Cross(w, ak), up) > 0 && Mathf.Acos(Mathf.Min(1, most)) <= w.magnitude * dt)
            {
                Quaternion s = Quaternion.FromToRotation(ak, up);   // it lands flat on that face
                rb.transform.rotation = s * rb.transform.rotation;
                rb.transform.position = p + s * (rb.transform.position - p);
                w = Vector3.zero;
            }
            rb.tipw = w;
            rb.pivot = rb.transform.InverseTransformPoint(p);
        }

        static void Contacts()
        {
            var cols = Colliders();
            var b = new Bounds[cols.Count];
            // Triggers and collisions are found by bounds here, not by the real shapes as in
            // Unity.
            for (int i = 0; i < cols.Count; i++) { b[i] = cols[i].bounds; b[i].Expand(cols[i].contactOffset * 2); }   // within their contact offsets, as Unity
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], c = cols[j];
                    Rigidbody ra = RootOf(a), rc = RootOf(c);
                    // Collision messages are sent here whenever at least one side has a body,
                    // kinematic or not, while in Unity a kinematic body meeting another kinematic
                    // or static collider gives no collision messages.
                    if ((ra == null && rc == null) || ra == rc || !b[i].Intersects(b[j])) continue;
                    var key = a.id < c.id ? (a, c) : (c, a);
                    now.Add(key);
                    Send(key, touching.Contains(key) ? "Stay" : "Enter");
                }
            foreach (var key in touching)
                if (!now.Contains(key) && key.Item1 && key.Item2) Send(key, "Exit");
            touching.Clear();
            touching.UnionWith(now);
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
                // One contact is made, with impulse left at zero, unlike Unity, which gives every
                // contact point and the impulse that resolved them.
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
