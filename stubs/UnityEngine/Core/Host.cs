// The stand-in's frame loop (no Unity counterpart): scenes, lifecycle calls, coroutines, Invoke, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public static TextWriter Out = Console.Out;
        public static bool quitRequested;
        public static Exception LastException;
        internal static int deferDepth;
        internal static readonly HashSet<Component> pending = new HashSet<Component>();
        static readonly List<Component> pendingList = new List<Component>();
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<(float at, Object o)> delayedDestroy = new List<(float, Object)>();
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static readonly List<AsyncOperation> watchedOps = new List<AsyncOperation>();

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Wait(float seconds) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4)));

        public static void Frame()
        {
            Time.Advance();
            SceneManager.DoPendingLoad();
            FlushAwake();
            foreach (var d in delayedDestroy.Where(d => d.at <= Time.time).ToArray()) { delayedDestroy.Remove(d); Object.Destroy(d.o); }
            StartPass();
            // FixedUpdate, the physics step and the fixed-phase coroutines run exactly once per
            // Frame. Unity runs its fixed step zero or more times per frame, depending on the time
            // that has passed.
            Each("FixedUpdate");
            if (Physics.autoSimulation) Guard(() => Physics.Simulate(Time.fixedDeltaTime));
            RunCoroutines(Phase.Fixed);
            StartPass();
            Each("Update");
            RunCoroutines(Phase.Update);
            RunInvokes();
            StartPass();
            Each("LateUpdate");
            // Coroutines waiting on WaitForEndOfFrame resume before OnGUI here. In Unity they
            // resume only after the frame's GUI and rendering are done.
            RunCoroutines(Phase.End);
            GuiEvents();
            foreach (var op in watchedOps.ToArray()) if (op.isDone) { watchedOps.Remove(op); op.FireCompleted(); }
            DestroyQueued();
            Input.EndFrame();
        }

        // OnGUI runs once for each key event the console queued (Event.current set to it).
        internal static readonly List<Event> guiEvents = new List<Event>();
        static void GuiEvents()
        {
            // Unity also calls OnGUI for Layout and Repaint events. This stub sends only the
            // queued events, so OnGUI does not run in a frame with none queued.
            foreach (var e in guiEvents.ToArray()) { Event.current = e; Each("OnGUI"); }
            guiEvents.Clear();
            Event.current = new Event();
        }

        internal static void DestroyQueued()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray(); toDestroy.Clear();
                foreach (var o in list) Object.DestroyNow(o);
            }
        }

        internal static void Register(Component c)
        {
            live.Add(c);
            if (deferDepth > 0 && pending.Add(c)) pendingList.Add(c);
        }
        internal static void Unregister(Component c) { live.Remove(c); if (pending.Remove(c)) pendingList.Remove(c); }
        internal static void FlushAwake()
        {
            if (deferDepth > 0) return;
            while (pendingList.Count > 0)
            {
                var list = pendingList.ToArray(); pendingList.Clear(); pending.Clear();
                foreach (var c in list) c.Refresh();
            }
        }
        // Runs a builder with Awake/OnEnable deferred until it returns (as a scene load or Instantiate).
        public static void Build(Action build)
        {
            deferDepth++;
            try { build(); } catch (Exception e) { Debug.LogException(e); }
            finally { deferDepth--; }
            FlushAwake();
        }

        // Turns a built object into a prefab asset: kept out of the scene (no lifecycle, not found, survives scene loads); Instantiate clones it live.
        public static GameObject Prefab(GameObject g)
        {
            g.asset = true;
            foreach (var d in g.Descendants(true)) GameObject.all.Remove(d);
            GameObject.all.Remove(g);
            if (deferDepth == 0) g.Refresh();
            return g;
        }

        static void StartPass()
        {
            foreach (var c in live.ToArray())
                if (!c.started && c.enabledState && !c.destroyed) { c.started = true; Call(c, "Start"); }
        }
        static void Each(string method)
        {
            foreach (var c in live.ToArray())
                if (c.enabledState && !c.destroyed && c.started && Find(c.GetType(), method, 0) != null) Call(c, method);
        }

        // ---- reflection ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition && (argc < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argc))
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name, argc)] = m;
        }
        internal static object Call(object target, string name) => Run(target, Find(target.GetType(), name, 0), null);
        static object Run(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && m.Name != "StartCoroutine") return StartCoroutine(mb, e, m.Name);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        internal static bool Message(Component c, string name, object arg)
        {
            var m = Find(c.GetType(), name, -1);
            if (m == null) return false;
            var ps = m.GetParameters();
            Run(c, m, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            return true;
        }
        internal static object Invoke(MonoBehaviour mb, string name, object arg, bool raw)
        {
            var m = Find(mb.GetType(), name, -1);
            if (m == null) { Debug.LogError("Method " + name + " not found on " + mb.GetType().Name); return null; }
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- coroutines ----
        internal enum Phase { Update, Fixed, End }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray()) if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }
        static void Step(Coroutine co)
        {
            while (true)
            {
                var top = co.stack.Peek(); bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) { Finish(co); return; } continue; }
                var y = top.Current;
                co.wait = null; co.phase = Phase.Update; co.frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: co.until = Time.time + w.seconds - 1e-5f; break;
                    case WaitForFixedUpdate _: co.phase = Phase.Fixed; break;
                    case WaitForEndOfFrame _: co.phase = Phase.End; break;
                    case Coroutine c: co.wait = c; break;
                    case AsyncOperation op: co.wait = op; break;
                    case CustomYieldInstruction cy: co.wait = cy; break;
                    case IEnumerator e: co.stack.Push(e); continue;
                }
                return;
            }
        }
        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }
        static void RunCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.phase != phase) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (phase != Phase.End && co.frame >= Time.frameCount) continue;
                if (co.until > Time.time) continue;
                if (co.wait is Coroutine c && !c.done) continue;
                if (co.wait is AsyncOperation op && !op.isDone) continue;
                if (co.wait is CustomYieldInstruction cy && cy.keepWaiting) continue;
                co.until = 0;
                Step(co);
            }
        }

        // ---- Invoke ----
        internal class InvokeItem { public MonoBehaviour owner; public string method; public float at, rate; }
        internal static readonly List<InvokeItem> invokes = new List<InvokeItem>();
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!i.owner) { invokes.Remove(i); continue; }
                if (i.at > Time.time + 1e-5f) continue;
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                Run(i.owner, Find(i.owner.GetType(), i.method, 0), null);
            }
        }

        internal static void Quit()
        {
            foreach (var c in live.ToArray()) if (!c.destroyed) Call(c, "OnApplicationQuit");
            quitRequested = true;
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator root; internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done; internal object wait; internal float until; internal int frame; internal Host.Phase phase;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time - 1e-5f; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) { p = predicate; } public override bool keepWaiting => p(); }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done; internal float prog;
        internal Func<bool> doneCheck;
        public virtual bool isDone => done || (doneCheck != null && doneCheck());
        public virtual float progress => isDone ? 1f : prog;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        Action<AsyncOperation> onDone;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else { onDone += value; if (!Host.watchedOps.Contains(this)) Host.watchedOps.Add(this); } }
            remove { onDone -= value; }
        }
        internal void FireCompleted() { var d = onDone; onDone = null; d?.Invoke(this); }
    }
}
