// Stand-in for Unity's Component, Behaviour and MonoBehaviour (lifecycle, coroutines, Invoke), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>
        /// Gives null when the component has no GameObject, a state Unity components never reach,
        /// so transform can be null here.
        /// </summary>
        public Transform transform => gameObject?.transform;
        /// <summary>
        /// Any string is read or written as the tag here; Unity rejects setting a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal bool awoken, started, enabledState;
        internal virtual bool selfEnabled => true;

        // Awake once the object is active; OnEnable/OnDisable when active&&enabled changes.
        internal void Refresh()
        {
            if (destroyed || Host.pending.Contains(this)) return;
            bool act = gameObject.activeInHierarchy;
            if (act && !awoken) { awoken = true; Host.Call(this, "Awake"); if (destroyed) return; }
            bool want = act && selfEnabled;
            if (want == enabledState) return;
            enabledState = want;
            if (!act && this is MonoBehaviour mb) Host.StopCoroutine(mb, c => true);
            Host.Call(this, want ? "OnEnable" : "OnDisable");
        }
        internal void DestroyComponent(bool notify = true)
        {
            if (destroyed) return;
            if (enabledState) { enabledState = false; Host.Call(this, "OnDisable"); }
            if (awoken) Host.Call(this, "OnDestroy");
            OnDestroyObject();
            if (this is MonoBehaviour mb) Host.StopCoroutine(mb, c => true);
            destroyed = true;
            gameObject.components.Remove(this);
            Host.Unregister(this);
        }

        /// <summary>
        /// Compares the strings only; Unity also reports an error when the tag is not defined,
        /// which this stub never does.
        /// </summary>
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => gameObject.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => gameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal override bool selfEnabled => _enabled;
        public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; if (gameObject != null) Refresh(); } }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var r = Host.Invoke(this, methodName, value, true) as IEnumerator;
            return r == null ? null : Host.StartCoroutine(this, r, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutine(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Host.StopCoroutine(this, c => c == routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutine(this, c => c.method == methodName);
        public void StopAllCoroutines() => Host.StopCoroutine(this, c => true);

        public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.InvokeItem { owner = this, method = methodName, at = Time.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invokes.Add(new Host.InvokeItem { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Host.invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        public bool IsInvoking() => Host.invokes.Exists(i => i.owner == (object)this);
        public bool IsInvoking(string methodName) => Host.invokes.Exists(i => i.owner == (object)this && i.method == methodName);
    }
}
