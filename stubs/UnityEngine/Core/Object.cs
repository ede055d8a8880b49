// Stand-in for Unity's UnityEngine.Object (fake null, Instantiate by field copy, deferred Destroy), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's fake-null rule, where a destroyed object equals null and tests false.
    /// Instantiate rebuilds the GameObject tree with new components and records each original
    /// object against its copy in one map. Fields are then copied through that map, so references
    /// that point inside the tree lead to the clones, while references outside it stay as they are.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed, destroyQueued;
        internal string _name = "";
        public HideFlags hideFlags;

        public string name
        {
            get => this is Component c ? (c.gameObject?._name ?? _name) : _name;
            set { if (this is Component c && c.gameObject != null) c.gameObject._name = value; else _name = value; }
        }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object x ? this == x : (o == null && !this);
        public override int GetHashCode() => id;

        public static implicit operator bool(Object o) => o is object && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- Instantiate ----
        internal virtual Object CloneObject() => (Object)MemberwiseCloneOf(this);
        static readonly MethodInfo mwc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object MemberwiseCloneOf(object o) => mwc.Invoke(o, null);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // With the default CloneObject this is a shallow MemberwiseClone, so arrays, lists and
            // nested objects stay shared with the original, unlike Unity, which gives the copy its
            // own serialized data.
            if (src == null) { var o = original.CloneObject(); o.id = ++nextId; o._name = original._name + "(Clone)"; return o; }
            Host.deferDepth++;
            GameObject copy;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            try
            {
                copy = Cloner.CloneTree(src, map);
                copy._name = src._name + "(Clone)";
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, worldStays);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                Cloner.CopyFields(map);
            }
            finally { Host.deferDepth--; }
            Host.FlushAwake();
            return original is GameObject ? copy : (Object)map[original];
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj || obj.destroyQueued) return;
            if (t <= 0) { obj.destroyQueued = true; Host.toDestroy.Add(obj); }
            else Host.delayedDestroy.Add((Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyNow(obj);
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g) g.DestroyTree();
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c) c.DestroyComponent();
            else { obj.OnDestroyObject(); obj.destroyed = true; }
        }
        internal virtual void OnDestroyObject() { }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.sceneIndex = -1;
        }

        // ---- Find ----
        internal static IEnumerable<Object> AllOf(Type type, bool includeInactive)
        {
            foreach (var g in GameObject.all.ToArray())
            {
                if (g.destroyed || (!includeInactive && !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
            foreach (var o in Resources.registered.Values) if (!(o is GameObject) && !(o is Component) && type.IsInstanceOfType(o)) yield return o;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)AllOf(typeof(T), false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)AllOf(typeof(T), includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => AllOf(type, false).FirstOrDefault();
        public static Object FindObjectOfType(Type type, bool includeInactive) => AllOf(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => AllOf(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => AllOf(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => AllOf(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => AllOf(type, includeInactive).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t)
        {
            var o = (ScriptableObject)Activator.CreateInstance(t, true);
            Cloner.InitSerialized(o);
            Host.Call(o, "Awake"); Host.Call(o, "OnEnable");
            return o;
        }
    }

    static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src._name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            g._active = src._active; g.tag = src.tag; g.layer = src.layer; g.hideFlags = src.hideFlags;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            map[st] = t;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (st is RectTransform sr) { var r = (RectTransform)t; r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta; }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = n;
                g.Attach(n);
            }
            foreach (Transform ch in st.children.ToArray())
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.SetParent(t, false);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = list.ToArray();
        }

        internal static void CopyFields(Dictionary<object, object> map)
        {
            foreach (var kv in map.ToArray())
            {
                if (!(kv.Key is Component sc) || kv.Key is Transform) continue;
                // Private fields without SerializeField are copied as well, so the clone keeps
                // their current runtime values, while Unity copies only serialized fields.
                foreach (var f in Fields(sc.GetType()))
                {
                    var v = f.GetValue(sc);
                    // Unity leaves what it doesn't serialize (delegates, dictionaries, sets...) as the clone's constructor made it.
                    if (v is Delegate || (v != null && !(v is string) && !(v is Array) && !(v is IList) && v.GetType().IsClass && v.GetType().Assembly == typeof(object).Assembly)) continue;
                    f.SetValue(kv.Value, Copy(v, map));
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            // A plain object reached twice maps to one copy, which keeps sharing and cycles,
            // whereas Unity's serializer writes each such reference as a separate value.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var part in d.GetInvocationList())
                    r = Delegate.Combine(r, part.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(d.GetType(), nt, part.Method) : part);
                return map[v] = r;
            }
            if (v is Array a)
            {
                var na = (Array)a.Clone(); map[v] = na;
                if (!type.GetElementType().IsValueType) for (int i = 0; i < na.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v; var nl = (IList)Activator.CreateInstance(type, src.Count); map[v] = nl;
                foreach (var e in src) nl.Add(Copy(e, map));
                return nl;
            }
            if (type.Assembly != typeof(object).Assembly && !type.Assembly.GetName().Name.StartsWith("System") && (Attribute.IsDefined(type, typeof(SerializableAttribute)) || (type.Namespace ?? "").StartsWith("UnityEngine")))
            {
                var n = Object.MemberwiseCloneOf(v); map[v] = n;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.FieldType.IsValueType || f.FieldType.IsGenericType) f.SetValue(n, Copy(f.GetValue(v), map));
                return n;
            }
            // A class from project code that lacks [Serializable] is shared by reference with the
            // original, whereas Unity does not serialize it and the clone keeps what its
            // constructor set.
            return v;
        }

        // Unity deserializes public/[SerializeField] fields: strings and arrays/lists come empty, not null.
        internal static void InitSerialized(object o, int depth = 0)
        {
            foreach (var f in Fields(o.GetType()))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsLiteral) continue;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.GetCustomAttribute<NonSerializedAttribute>() != null || f.GetValue(o) != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(o, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                else if (depth < 4 && ft.IsClass && !ft.IsAbstract && Attribute.IsDefined(ft, typeof(SerializableAttribute)) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                    && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                { var v = Activator.CreateInstance(ft); InitSerialized(v, depth + 1); f.SetValue(o, v); }
            }
        }
    }
}
