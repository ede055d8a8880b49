// Stand-in for Unity's UnityEngine.Mesh (real vertex arrays, sub-meshes, UV channels, bone weights; CombineMeshes transforms and concatenates), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
        public Vector4 lightmapScaleOffset, realtimeLightmapScaleOffset;
    }

    // Side tables keep the data out of the object's own fields: lands' serializer reads Unity objects through their properties.
    internal static class Side<T, D> where T : class where D : class, new()
    {
        static readonly ConditionalWeakTable<T, D> table = new ConditionalWeakTable<T, D>();
        internal static D Of(T o) => table.GetOrCreateValue(o);
        internal static void Set(T o, D d) => table.AddOrUpdate(o, d);
    }

    internal class MeshStore
    {
        internal Vector3[] v = new Vector3[0], n = new Vector3[0];
        internal Vector4[] t = new Vector4[0];
        internal Color[] c = new Color[0];
        internal Vector4[][] uv = new Vector4[8][];
        internal int[] uvDim = new int[8];
        internal List<int[]> sub = new List<int[]> { new int[0] };
        internal List<MeshTopology> topo = new List<MeshTopology> { MeshTopology.Triangles };
        internal BoneWeight[] bw = new BoneWeight[0];
        internal Matrix4x4[] bp = new Matrix4x4[0];
        internal Bounds b;
        internal IndexFormat fmt;
        internal MeshStore Copy()
        {
            var m = (MeshStore)MemberwiseClone();
            m.uv = (Vector4[][])uv.Clone(); m.uvDim = (int[])uvDim.Clone();
            m.sub = new List<int[]>(sub); m.topo = new List<MeshTopology>(topo);
            return m;
        }
    }

    public sealed class Mesh : Object
    {
        MeshStore d => Side<Mesh, MeshStore>.Of(this);
        public Mesh() { }
        internal override Object CloneObject() { var m = new Mesh(); Side<Mesh, MeshStore>.Set(m, d.Copy()); return m; }

        /// <summary>
        /// Index values are stored as ints whatever this format says. Unity limits a UInt16 mesh to
        /// 65535 vertices; this stub puts no limit on vertex count or index size under either
        /// format.
        /// </summary>
        public IndexFormat indexFormat { get => d.fmt; set => d.fmt = value; }
        public int vertexCount => d.v.Length;
        /// <summary>
        /// This is always true here, even after UploadMeshData(true). In Unity it is false once the
        /// CPU copy has been released.
        /// </summary>
        public bool isReadable => true;
        public Vector3[] vertices { get => (Vector3[])d.v.Clone(); set { d.v = Arr(value); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])d.n.Clone(); set => d.n = Arr(value); }
        public Vector4[] tangents { get => (Vector4[])d.t.Clone(); set => d.t = Arr(value); }
        public Color[] colors { get => (Color[])d.c.Clone(); set => d.c = Arr(value); }
        public Color32[] colors32 { get => d.c.Select(x => (Color32)x).ToArray(); set => d.c = value == null ? new Color[0] : value.Select(x => (Color)x).ToArray(); }
        public Vector2[] uv { get => UV2(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => UV2(1); set => SetUV(1, value); }
        public Vector2[] uv3 { get => UV2(2); set => SetUV(2, value); }
        public Vector2[] uv4 { get => UV2(3); set => SetUV(3, value); }
        public Vector2[] uv5 { get => UV2(4); set => SetUV(4, value); }
        public Vector2[] uv6 { get => UV2(5); set => SetUV(5, value); }
        public Vector2[] uv7 { get => UV2(6); set => SetUV(6, value); }
        public Vector2[] uv8 { get => UV2(7); set => SetUV(7, value); }
        public BoneWeight[] boneWeights { get => (BoneWeight[])d.bw.Clone(); set => d.bw = Arr(value); }
        public Matrix4x4[] bindposes { get => (Matrix4x4[])d.bp.Clone(); set => d.bp = Arr(value); }
        public Bounds bounds { get => d.b; set => d.b = value; }
        public int subMeshCount
        {
            get => d.sub.Count;
            set { while (d.sub.Count < value) { d.sub.Add(new int[0]); d.topo.Add(MeshTopology.Triangles); } if (value < d.sub.Count) { d.sub.RemoveRange(value, d.sub.Count - value); d.topo.RemoveRange(value, d.topo.Count - value); } }
        }
        public int[] triangles
        {
            get => d.sub.Where((s, i) => d.topo[i] == MeshTopology.Triangles).SelectMany(s => s).ToArray();
            set { subMeshCount = 1; SetTriangles(value, 0); }
        }

        static T[] Arr<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        Vector2[] UV2(int ch) => d.uv[ch] == null ? new Vector2[0] : d.uv[ch].Select(x => new Vector2(x.x, x.y)).ToArray();
        void SetUV(int ch, Vector2[] a) { d.uv[ch] = a?.Select(x => new Vector4(x.x, x.y, 0, 0)).ToArray(); d.uvDim[ch] = 2; }

        public void SetVertices(List<Vector3> l) => vertices = l.ToArray();
        public void SetNormals(List<Vector3> l) => normals = l.ToArray();
        public void SetTangents(List<Vector4> l) => tangents = l.ToArray();
        public void SetColors(List<Color> l) => colors = l.ToArray();
        public void SetColors(List<Color32> l) => colors32 = l.ToArray();
        public void SetUVs(int ch, List<Vector2> l) => SetUV(ch, l?.ToArray());
        public void SetUVs(int ch, Vector2[] a) => SetUV(ch, a);
        public void SetUVs(int ch, List<Vector3> l) { d.uv[ch] = l?.Select(x => new Vector4(x.x, x.y, x.z, 0)).ToArray(); d.uvDim[ch] = 3; }
        public void SetUVs(int ch, List<Vector4> l) { d.uv[ch] = l?.ToArray(); d.uvDim[ch] = 4; }
        public void GetUVs(int ch, List<Vector2> l) { l.Clear(); l.AddRange(UV2(ch)); }
        public void GetUVs(int ch, List<Vector3> l) { l.Clear(); if (d.uv[ch] != null) l.AddRange(d.uv[ch].Select(x => new Vector3(x.x, x.y, x.z))); }
        public void GetUVs(int ch, List<Vector4> l) { l.Clear(); if (d.uv[ch] != null) l.AddRange(d.uv[ch]); }
        public void GetVertices(List<Vector3> l) { l.Clear(); l.AddRange(d.v); }
        public void GetNormals(List<Vector3> l) { l.Clear(); l.AddRange(d.n); }
        public void GetTangents(List<Vector4> l) { l.Clear(); l.AddRange(d.t); }
        public void GetColors(List<Color> l) { l.Clear(); l.AddRange(d.c); }

        public int[] GetTriangles(int submesh) => (int[])d.sub[submesh].Clone();
        public int[] GetIndices(int submesh) => (int[])d.sub[submesh].Clone();
        public MeshTopology GetTopology(int submesh) => d.topo[submesh];
        public uint GetIndexCount(int submesh) => (uint)d.sub[submesh].Length;
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetIndices(tris, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetIndices(tris.ToArray(), MeshTopology.Triangles, submesh, calculateBounds, baseVertex);
        public void SetIndices(int[] idx, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            d.sub[submesh] = idx.Select(i => i + baseVertex).ToArray();
            d.topo[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetIndices(List<int> idx, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0) => SetIndices(idx.ToArray(), topology, submesh, calculateBounds, baseVertex);

        public void Clear(bool keepVertexLayout = true) { var f = d.fmt; Side<Mesh, MeshStore>.Set(this, new MeshStore { fmt = f }); }
        public void MarkDynamic() { }
        /// <summary>
        /// This is empty, so the mesh keeps all its data and stays readable. Unity uploads the data
        /// to the GPU, and with markNoLongerReadable set it frees the CPU copy, after which
        /// isReadable is false.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        /// <summary>
        /// This is empty, so vertex and index order are left as they were. Unity's Optimize
        /// reorders vertices and indices for GPU cache use, so indices read back after it may
        /// differ there.
        /// </summary>
        public void Optimize() { }

        public void RecalculateBounds()
        {
            var v = d.v;
            if (v.Length == 0) { d.b = new Bounds(); return; }
            var b = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) b.Encapsulate(p);
            d.b = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[d.v.Length];
            for (int s = 0; s < d.sub.Count; s++)
            {
                if (d.topo[s] != MeshTopology.Triangles) continue;
                var ix = d.sub[s];
                for (int i = 0; i + 2 < ix.Length; i += 3)
                {
                    var f = Vector3.Cross(d.v[ix[i + 1]] - d.v[ix[i]], d.v[ix[i + 2]] - d.v[ix[i]]);
                    n[ix[i]] += f; n[ix[i + 1]] += f; n[ix[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            d.n = n;
        }

        public void RecalculateTangents()
        {
            int cnt = d.v.Length;
            var uv = d.uv[0];
            var tan = new Vector3[cnt]; var bit = new Vector3[cnt];
            if (uv != null && uv.Length == cnt)
                foreach (var ix in d.sub)
                    for (int i = 0; i + 2 < ix.Length; i += 3)
                    {
                        int a = ix[i], b = ix[i + 1], c = ix[i + 2];
                        Vector3 e1 = d.v[b] - d.v[a], e2 = d.v[c] - d.v[a];
                        float s1 = uv[b].x - uv[a].x, s2 = uv[c].x - uv[a].x, t1 = uv[b].y - uv[a].y, t2 = uv[c].y - uv[a].y;
                        float r = s1 * t2 - s2 * t1; r = Mathf.Abs(r) < 1e-12f ? 0 : 1 / r;
                        Vector3 sd = (e1 * t2 - e2 * t1) * r, td = (e2 * s1 - e1 * s2) * r;
                        tan[a] += sd; tan[b] += sd; tan[c] += sd; bit[a] += td; bit[b] += td; bit[c] += td;
                    }
            var t = new Vector4[cnt];
            for (int i = 0; i < cnt; i++)
            {
                Vector3 n = i < d.n.Length ? d.n[i] : Vector3.up;
                Vector3 x = tan[i] - n * Vector3.Dot(n, tan[i]);
                x = x.sqrMagnitude < 1e-12f ? Vector3.right : x.normalized;
                t[i] = new Vector4(x.x, x.y, x.z, Vector3.Dot(Vector3.Cross(n, x), bit[i]) < 0 ? -1 : 1);
            }
            d.t = t;
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            var src = combine.Where(ci => ci.mesh != null).ToArray();
            var o = new MeshStore { fmt = d.fmt };
            bool hasN = src.Any(ci => ci.mesh.d.n.Length > 0), hasT = src.Any(ci => ci.mesh.d.t.Length > 0), hasC = src.Any(ci => ci.mesh.d.c.Length > 0);
            bool hasW = src.Length > 0 && src.All(ci => ci.mesh.d.bw.Length == ci.mesh.vertexCount);
            var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<Vector4>(); var c = new List<Color>(); var w = new List<BoneWeight>();
            var uv = new List<Vector4>[8];
            for (int ch = 0; ch < 8; ch++)
                if (src.Any(ci => ci.mesh.d.uv[ch] != null && ci.mesh.d.uv[ch].Length > 0)) { uv[ch] = new List<Vector4>(); o.uvDim[ch] = src.Max(ci => ci.mesh.d.uvDim[ch]); }
            var merged = new List<int>(); o.sub.Clear(); o.topo.Clear();
            foreach (var ci in src)
            {
                var m = ci.mesh.d; int bv = v.Count, cnt = m.v.Length;
                var M = useMatrices ? ci.transform : Matrix4x4.identity;
                var N = M.inverse.transpose;
                bool flip = M.determinant < 0;
                foreach (var p in m.v) v.Add(M.MultiplyPoint3x4(p));
                if (hasN) for (int i = 0; i < cnt; i++) n.Add(i < m.n.Length ? N.MultiplyVector(m.n[i]).normalized : Vector3.zero);
                if (hasT) for (int i = 0; i < cnt; i++) { var x = i < m.t.Length ? m.t[i] : new Vector4(1, 0, 0, 1); var xv = M.MultiplyVector(new Vector3(x.x, x.y, x.z)).normalized; t.Add(new Vector4(xv.x, xv.y, xv.z, x.w)); }
                if (hasC) for (int i = 0; i < cnt; i++) c.Add(i < m.c.Length ? m.c[i] : Color.white);
                if (hasW) w.AddRange(m.bw);
                for (int ch = 0; ch < 8; ch++)
                    if (uv[ch] != null)
                        for (int i = 0; i < cnt; i++)
                        {
                            var x = m.uv[ch] != null && i < m.uv[ch].Length ? m.uv[ch][i] : Vector4.zero;
                            if (ch == 1 && hasLightmapData) { var s = ci.lightmapScaleOffset; x = new Vector4(x.x * s.x + s.z, x.y * s.y + s.w, x.z, x.w); }
                            uv[ch].Add(x);
                        }
                int smi = Mathf.Clamp(ci.subMeshIndex, 0, m.sub.Count - 1);
                var idx = m.sub[smi].Select(i => i + bv).ToArray();
                if (flip && m.topo[smi] == MeshTopology.Triangles) for (int i = 0; i + 2 < idx.Length; i += 3) { var x = idx[i + 1]; idx[i + 1] = idx[i + 2]; idx[i + 2] = x; }
                if (mergeSubMeshes) merged.AddRange(idx); else { o.sub.Add(idx); o.topo.Add(m.topo[smi]); }
            }
            if (mergeSubMeshes || o.sub.Count == 0) { o.sub.Add(merged.ToArray()); o.topo.Add(MeshTopology.Triangles); }
            o.v = v.ToArray(); o.n = n.ToArray(); o.t = t.ToArray(); o.c = c.ToArray(); o.bw = w.ToArray();
            for (int ch = 0; ch < 8; ch++) o.uv[ch] = uv[ch]?.ToArray();
            Side<Mesh, MeshStore>.Set(this, o);
            RecalculateBounds();
        }
    }
}
