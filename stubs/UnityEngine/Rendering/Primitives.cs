// Stand-in for Unity's built-in primitive meshes (GameObject.CreatePrimitive): real vertices, normals, uv and triangles.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Primitives
    {
        internal static void Add(GameObject g, PrimitiveType t)
        {
            Mesh m = Make(t);
            m.name = t.ToString();
            g.AddComponent<MeshFilter>().sharedMesh = m;
            // A new Material is made for every primitive. Unity gives all built-in primitives the
            // same shared default material.
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            if (t == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            else if (t == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
            else if (t == PrimitiveType.Capsule || t == PrimitiveType.Cylinder) g.AddComponent<CapsuleCollider>();
            else g.AddComponent<MeshCollider>().sharedMesh = m;
        }

        static List<Vector3> v, n; static List<Vector2> uv; static List<int> tr;

        static void Quad(Vector3 c, Vector3 a, Vector3 b, int na, int nb)
        {
            Vector3 nor = Vector3.Cross(b, a).normalized;
            int o = v.Count;
            for (int j = 0; j <= nb; j++)
                for (int i = 0; i <= na; i++)
                {
                    v.Add(c + a * ((float)i / na - 0.5f) + b * ((float)j / nb - 0.5f)); n.Add(nor); uv.Add(new Vector2((float)i / na, (float)j / nb));
                    if (i < na && j < nb) { int p = o + j * (na + 1) + i, q = p + na + 1; tr.AddRange(new[] { p, q, q + 1, p, q + 1, p + 1 }); }
                }
        }

        // a surface of revolution about y from a profile of (radius, y) points and their (radial, y) normals
        static void Lathe(Vector2[] p, Vector2[] pn, int seg = 24)
        {
            for (int k = 0; k + 1 < p.Length; k++)
            {
                if (p[k] == p[k + 1]) continue;
                int o = v.Count;
                for (int s = 0; s <= seg; s++)
                {
                    float a = 2 * Mathf.PI * s / seg, c = Mathf.Cos(a), sn = Mathf.Sin(a);
                    for (int e = 0; e < 2; e++)
                    {
                        Vector2 q = p[k + e], qn = pn[k + e];
                        v.Add(new Vector3(q.x * c, q.y, q.x * sn)); n.Add(new Vector3(qn.x * c, qn.y, qn.x * sn).normalized); uv.Add(new Vector2((float)s / seg, q.y));
                    }
                    if (s < seg) { int i = o + s * 2; tr.AddRange(new[] { i, i + 1, i + 3, i, i + 3, i + 2 }); }
                }
            }
        }

        static void Round(List<Vector2> p, List<Vector2> pn, float cy, float from, float to, int steps)
        {
            for (int i = 0; i <= steps; i++)
            {
                float a = Mathf.Lerp(from, to, (float)i / steps);
                p.Add(new Vector2(0.5f * Mathf.Cos(a), cy + 0.5f * Mathf.Sin(a))); pn.Add(new Vector2(Mathf.Cos(a), Mathf.Sin(a)));
            }
        }

        static Mesh Make(PrimitiveType t)
        {
            v = new List<Vector3>(); n = new List<Vector3>(); uv = new List<Vector2>(); tr = new List<int>();
            var p = new List<Vector2>(); var pn = new List<Vector2>();
            switch (t)
            {
                case PrimitiveType.Cube:
                    foreach (Vector3 d in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
                    {
                        Vector3 a = new Vector3(d.y, d.z, d.x), b = Vector3.Cross(a, d);
                        Quad(d * 0.5f, a, b, 1, 1);
                    }
                    break;
                case PrimitiveType.Plane: Quad(Vector3.zero, Vector3.right * 10, Vector3.forward * 10, 10, 10); break;
                case PrimitiveType.Quad: Quad(Vector3.zero, Vector3.right, Vector3.up, 1, 1); break;
                case PrimitiveType.Sphere: Round(p, pn, 0, -Mathf.PI / 2, Mathf.PI / 2, 12); break;
                case PrimitiveType.Capsule: Round(p, pn, -0.5f, -Mathf.PI / 2, 0, 6); Round(p, pn, 0.5f, 0, Mathf.PI / 2, 6); break;
                case PrimitiveType.Cylinder:
                    foreach (var (x, y, nx, ny) in new[] { (0f, -1f, 0f, -1f), (0.5f, -1f, 0f, -1f), (0.5f, -1f, 1f, 0f), (0.5f, 1f, 1f, 0f), (0.5f, 1f, 0f, 1f), (0f, 1f, 0f, 1f) })
                    { p.Add(new Vector2(x, y)); pn.Add(new Vector2(nx, ny)); }
                    break;
            }
            // The sphere, capsule and cylinder are lathed with 24 segments, and the cylinder caps
            // use lathe UVs. Their vertex counts and UV layout therefore differ from Unity's
            // built-in meshes, though the sizes match.
            if (p.Count > 0) Lathe(p.ToArray(), pn.ToArray());
            var m = new Mesh();
            m.vertices = v.ToArray(); m.normals = n.ToArray(); m.uv = uv.ToArray(); m.triangles = tr.ToArray();
            return m;
        }
    }
}
