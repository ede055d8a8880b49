// Stand-in for Unity's Material and Shader (a material is a property table and a keyword set; Shader.Find gives a shader of that name), written from this project's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly List<string> idNames = new List<string>();
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Every name, even an unknown one, makes and caches a shader, so this never gives null
            // for a non-null name, unlike Unity, which gives null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var i)) { ids[name] = i = idNames.Count; idNames.Add(name); }
            return i;
        }
        /// <summary>
        /// This is fixed at 2000 for every shader, whereas Unity gives the queue that the shader
        /// declares.
        /// </summary>
        public int renderQueue => 2000;
        /// <summary>
        /// This is always true, whereas Unity reports whether the shader can run on the current
        /// hardware.
        /// </summary>
        public bool isSupported => true;
    }

    internal class MaterialStore
    {
        internal Shader shader;
        internal Dictionary<string, object> props = new Dictionary<string, object>();
        internal HashSet<string> keywords = new HashSet<string>();
        internal int queue = -1;
        internal MaterialStore Copy() => new MaterialStore { shader = shader, props = new Dictionary<string, object>(props), keywords = new HashSet<string>(keywords), queue = queue };
    }

    public class Material : Object
    {
        MaterialStore d => Side<Material, MaterialStore>.Of(this);
        public Material(Shader shader)
        {
            d.shader = shader; d.props["_Color"] = Color.white; d.props["_MainTex"] = null; d.props["_EmissionColor"] = Color.black;
        }
        public Material(Material source) { Side<Material, MaterialStore>.Set(this, source.d.Copy()); name = source.name; }
        internal override Object CloneObject() => new Material(this);

        public Shader shader { get => d.shader; set => d.shader = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public int renderQueue { get => d.queue < 0 ? (d.shader?.renderQueue ?? 2000) : d.queue; set => d.queue = value; }
        public string[] shaderKeywords { get => d.keywords.ToArray(); set => d.keywords = new HashSet<string>(value ?? new string[0]); }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get => Get("gi:", MaterialGlobalIlluminationFlags.EmissiveIsBlack); set => d.props["gi:"] = value; }

        static string N(int id) => Shader.idNames[id];
        T Get<T>(string n, T def) => d.props.TryGetValue(n, out var v) && v is T t ? t : def;

        /// <summary>
        /// This is true only for names already stored on this material, such as the three that the
        /// constructor sets, whereas Unity asks the material's shader.
        /// </summary>
        public bool HasProperty(string n) => d.props.ContainsKey(n);
        public bool HasProperty(int id) => HasProperty(N(id));
        public void SetColor(string n, Color c) => d.props[n] = c;
        public void SetColor(int id, Color c) => SetColor(N(id), c);
        public Color GetColor(string n) => d.props.TryGetValue(n, out var v) && v is Vector4 q ? new Color(q.x, q.y, q.z, q.w) : Get(n, n == "_Color" ? Color.white : Color.clear);
        public Color GetColor(int id) => GetColor(N(id));
        public void SetVector(string n, Vector4 v) => d.props[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(N(id), v);
        public Vector4 GetVector(string n) => d.props.TryGetValue(n, out var v) && v is Color c ? new Vector4(c.r, c.g, c.b, c.a) : Get(n, Vector4.zero);
        public Vector4 GetVector(int id) => GetVector(N(id));
        public void SetFloat(string n, float f) => d.props[n] = f;
        public void SetFloat(int id, float f) => SetFloat(N(id), f);
        public float GetFloat(string n) => d.props.TryGetValue(n, out var v) ? (v is int i ? i : v is float f ? f : 0) : 0;
        public float GetFloat(int id) => GetFloat(N(id));
        public void SetInt(string n, int i) => d.props[n] = (float)i;
        public void SetInt(int id, int i) => SetInt(N(id), i);
        public int GetInt(string n) => (int)GetFloat(n);
        public int GetInt(int id) => GetInt(N(id));
        public void SetTexture(string n, Texture t) => d.props[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(N(id), t);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public Texture GetTexture(int id) => GetTexture(N(id));
        public void SetTextureOffset(string n, Vector2 o) { var s = ST(n); d.props[n + "_ST"] = new Vector4(s.x, s.y, o.x, o.y); }
        public void SetTextureScale(string n, Vector2 sc) { var s = ST(n); d.props[n + "_ST"] = new Vector4(sc.x, sc.y, s.z, s.w); }
        public Vector2 GetTextureOffset(string n) { var s = ST(n); return new Vector2(s.z, s.w); }
        public Vector2 GetTextureScale(string n) { var s = ST(n); return new Vector2(s.x, s.y); }
        public void SetTextureOffset(int id, Vector2 o) => SetTextureOffset(N(id), o);
        public void SetTextureScale(int id, Vector2 s) => SetTextureScale(N(id), s);
        public Vector2 GetTextureOffset(int id) => GetTextureOffset(N(id));
        public Vector2 GetTextureScale(int id) => GetTextureScale(N(id));
        Vector4 ST(string n) => Get(n + "_ST", new Vector4(1, 1, 0, 0));
        public string[] GetTexturePropertyNames() => d.props.Where(p => p.Value is Texture || (p.Value == null)).Select(p => p.Key).ToArray();

        public void EnableKeyword(string k) => d.keywords.Add(k);
        public void DisableKeyword(string k) => d.keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => d.keywords.Contains(k);
        public void SetOverrideTag(string tag, string value) => d.props["tag:" + tag] = value;
        /// <summary>
        /// searchFallbacks is ignored, and only values set through SetOverrideTag are found,
        /// whereas Unity also reads the shader's own tags.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") => Get("tag:" + tag, defaultValue);
        public void CopyPropertiesFromMaterial(Material m) { var c = m.d.Copy(); d.props = c.props; d.keywords = c.keywords; d.queue = c.queue; }
    }
}
