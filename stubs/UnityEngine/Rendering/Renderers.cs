// Stand-in for Unity's MeshFilter, Renderer, MeshRenderer, SkinnedMeshRenderer and LODGroup (data only, nothing is drawn; bounds from the mesh and the transform), written from this project's callers.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume = 4, CustomProvided = 8 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public enum CullMode { Off, Front, Back }
    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }
}

namespace UnityEngine
{
    public enum LODFadeMode { None, CrossFade, SpeedTree }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class MeshFilter : Component
    {
        Mesh shared; bool owned;
        public Mesh sharedMesh { get => shared; set { shared = value; owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (shared != null && !owned) { var n = shared.name; shared = Instantiate(shared); shared.name = n + " Instance"; owned = true; }
                else if (shared == null) { shared = new Mesh(); owned = true; }
                return shared;
            }
            set { shared = value; owned = true; }
        }
    }

    public class Renderer : Component
    {
        bool _enabled = true; Material[] mats = new Material[0]; int owner;
        bool instanced { get => owner == id; set => owner = value ? id : 0; }
        public bool enabled { get => _enabled; set => _enabled = value; }
        /// <summary>
        /// This only checks the enabled flag and active state. In Unity it is true only while some
        /// camera actually renders the renderer, so here it can be true where Unity would say
        /// false.
        /// </summary>
        public bool isVisible => _enabled && gameObject.activeInHierarchy;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public int realtimeLightmapIndex { get; set; } = -1;
        public Vector4 realtimeLightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public Transform probeAnchor { get; set; }
        public int sortingOrder { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { mats = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1]; mats[0] = value; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; } }
        public Material material
        {
            get { if (mats.Length == 0) mats = new Material[] { new Material(Shader.Find("Standard")) }; return materials[0]; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    mats = mats.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = true; }
        }

        internal virtual Mesh BoundsMesh => GetComponent<MeshFilter>()?.sharedMesh;
        /// <summary>
        /// A value assigned here is dropped, and the getter always gives the mesh's own bounds. In
        /// Unity an assigned localBounds is kept and returned.
        /// </summary>
        public Bounds localBounds { get { var m = BoundsMesh; return m != null ? m.bounds : new Bounds(); } set { } }
        public Bounds bounds
        {
            get
            {
                var m = BoundsMesh; var t = transform;
                if (m == null) return new Bounds(t.position, Vector3.zero);
                var lb = m.bounds;
                var b = new Bounds(t.TransformPoint(lb.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? lb.max.x : lb.min.x, (i & 2) != 0 ? lb.max.y : lb.min.y, (i & 4) != 0 ? lb.max.z : lb.min.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] _bones = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get => (Transform[])_bones.Clone(); set => _bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        public bool updateWhenOffscreen { get; set; }
        public SkinQuality quality { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        internal override Mesh BoundsMesh => sharedMesh;
        /// <summary>
        /// The weight is always 0, and SetBlendShapeWeight ignores its arguments. Unity stores each
        /// blend shape weight, returns it, and applies it when skinning and in BakeMesh.
        /// </summary>
        public float GetBlendShapeWeight(int i) => 0;
        public void SetBlendShapeWeight(int i, float w) { }

        // Poses the mesh with the bones' current transforms, in this renderer's local space.
        public void BakeMesh(Mesh mesh)
        {
            var src = sharedMesh;
            if (src == null) { mesh.Clear(); return; }
            var baked = (Mesh)Instantiate(src);
            var v = baked.vertices; var n = baked.normals; var w = src.boneWeights; var bp = src.bindposes;
            if (w.Length == v.Length && _bones.Length > 0)
            {
                var toLocal = transform.worldToLocalMatrix;
                var skin = new Matrix4x4[_bones.Length];
                for (int i = 0; i < skin.Length; i++) skin[i] = _bones[i] != null && i < bp.Length ? toLocal * _bones[i].localToWorldMatrix * bp[i] : Matrix4x4.identity;
                for (int i = 0; i < v.Length; i++)
                {
                    var bw = w[i]; Vector3 p = Vector3.zero, q = Vector3.zero;
                    void Add(int bi, float wt) { if (wt == 0 || bi >= skin.Length) return; p += skin[bi].MultiplyPoint3x4(v[i]) * wt; if (i < n.Length) q += skin[bi].MultiplyVector(n[i]) * wt; }
                    Add(bw.boneIndex0, bw.weight0); Add(bw.boneIndex1, bw.weight1); Add(bw.boneIndex2, bw.weight2); Add(bw.boneIndex3, bw.weight3);
                    v[i] = p; if (i < n.Length) n[i] = q.normalized;
                }
                baked.vertices = v; baked.normals = n;
            }
            mesh.Clear();
            mesh.vertices = baked.vertices; mesh.normals = baked.normals; mesh.tangents = baked.tangents; mesh.colors = baked.colors;
            var l = new System.Collections.Generic.List<Vector4>();
            for (int ch = 0; ch < 8; ch++) { baked.GetUVs(ch, l); if (l.Count > 0) mesh.SetUVs(ch, l); }
            mesh.subMeshCount = baked.subMeshCount;
            for (int s = 0; s < baked.subMeshCount; s++) mesh.SetIndices(baked.GetIndices(s), baked.GetTopology(s), s);
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight, fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; fadeTransitionWidth = 0; }
    }

    public class LODGroup : Component
    {
        LOD[] lods = new LOD[0];
        public bool enabled { get; set; } = true;
        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1;
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }
        public int lodCount => lods.Length;
        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] l) { lods = (LOD[])l.Clone(); }
        /// <summary>
        /// This is empty, so no LOD level is ever forced. In Unity it pins the group to the given
        /// level, and a negative index goes back to automatic selection.
        /// </summary>
        public void ForceLOD(int index) { }
        public void RecalculateBounds()
        {
            var rs = lods.Where(l => l.renderers != null).SelectMany(l => l.renderers).Where(r => r != null).ToArray();
            if (rs.Length == 0) { localReferencePoint = Vector3.zero; size = 1; return; }
            var b = rs[0].bounds;
            foreach (var r in rs) b.Encapsulate(r.bounds);
            localReferencePoint = transform.InverseTransformPoint(b.center);
            var s = transform.lossyScale;
            size = Mathf.Max(b.size.x, b.size.y, b.size.z) / Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z), 1e-6f);
        }
    }
}
