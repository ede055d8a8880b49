// Stand-in for the PythonSharp fork's ICommand: Execute returns an IEnumerator that steps the program. The IronPython script
// runs on its own thread behind a gate: it runs only inside MoveNext, device calls and print run on MoveNext's (main) thread,
// and it gives the frame back every few hundred lines and on time.sleep. A run whose enumerator is no longer advanced
// (stopped coroutine, disposed, destroyed behaviour, or a new run on the same behaviour) ends its thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting.Hosting;
using UnityEngine;
using PythonSharp.DataModel;
using PythonSharp.Exceptions;
using PythonSharp.Language;
using PythonSharp.Library;
using PythonSharp.Operand;

namespace PythonSharp.Commands
{
    public interface ICommand
    {
        IEnumerator Execute(MonoBehaviour MB, IContext context);
    }

    public class ProgramCommand : ICommand
    {
        readonly CompiledCode code;
        public ProgramCommand(CompiledCode code) { this.code = code; }
        public IEnumerator Execute(MonoBehaviour MB, IContext context) => new ProgramRun(code, MB, (BindingEnvironment)context);
    }

    public class ProgramRun : IEnumerator, IDisposable
    {
        public static int LinesPerFrame = 500;
        public static float StalledAfter = 1f;   // seconds of game time without MoveNext: the coroutine was stopped
        static readonly Dictionary<MonoBehaviour, ProgramRun> runs = new Dictionary<MonoBehaviour, ProgramRun>(ReferenceEqualityComparer.Instance);

        class Stop : Exception { }

        readonly CompiledCode code;
        readonly MonoBehaviour mb;
        readonly BindingEnvironment env;
        readonly SemaphoreSlim toScript = new SemaphoreSlim(0), toMain = new SemaphoreSlim(0);
        Thread thread;
        bool running, done, sleeping;
        volatile bool stopped, finished;
        float sleepUntil, sleepFor = -1;
        volatile float lastStep;
        int lines;
        Func<object> call;
        object callResult;
        Exception callError, error;
        TracebackDelegate trace;

        public ProgramRun(CompiledCode code, MonoBehaviour mb, BindingEnvironment env)
        {
            this.code = code; this.mb = mb; this.env = env;
            lock (runs)
            {
                if (runs.TryGetValue(mb, out var old)) old.Dispose();
                runs[mb] = this;
            }
        }

        public object Current => null;
        public bool IsAlive => thread != null && thread.IsAlive;
        public static bool IsRunning(MonoBehaviour mb) { lock (runs) return runs.ContainsKey(mb); }
        public void Reset() => throw new NotSupportedException();

        public void Dispose()
        {
            stopped = true;
            toScript.Release();
            lock (runs) if (runs.TryGetValue(mb, out var r) && r == this) runs.Remove(mb);
        }

        public bool MoveNext()
        {
            if (done) return false;
            lastStep = Time.time;
            if (sleeping)
            {
                if (Time.time < sleepUntil) return true;
                sleeping = false;
            }
            if (thread == null)
            {
                running = true;
                thread = new Thread(Body) { IsBackground = true, Name = "python" };
                thread.Start();
            }
            else if (!running) { running = true; toScript.Release(); }
            while (true)
            {
                if (!toMain.Wait(1000)) return true;   // busy outside the gate (a long library call): let the frame go on
                if (call != null)
                {
                    var c = call; call = null;
                    try { callResult = c(); callError = null; }
                    catch (Exception e) { callError = e; }
                    toScript.Release();
                    continue;
                }
                running = false;
                if (finished)
                {
                    done = true;
                    Dispose();
                    if (error == null) return false;
                    throw error;
                }
                if (sleepFor >= 0) { sleeping = true; sleepUntil = Time.time + sleepFor; sleepFor = -1; }
                return true;
            }
        }

        // ---- script thread ----
        void Body()
        {
            try
            {
                var engine = Engine.Get();
                var scope = engine.CreateScope();
                Func<string, object, object, object> device = Device;
                foreach (var kv in env.values)
                    scope.SetVariable(kv.Key, kv.Value is IFunction ? Engine.Helper("_mkfn", device, kv.Key) : kv.Value);
                Action<double> sleep = Sleep;
                Func<double> clock = Clock;
                scope.SetVariable("time_sleep", sleep);
                scope.SetVariable("time_clock", clock);
                scope.SetVariable("print", Engine.Helper("_mkprint", new Action<string>(Print)));
                Engine.importhook = Import;
                trace = (frame, what, payload) => { if (what == "line") Step(); return trace; };
                Python.SetTrace(engine, trace);
                code.Execute(scope);
            }
            catch (Stop) { }
            catch (PythonException e) { error = e; }
            catch (Exception e) { error = Convert(e); }
            finally
            {
                try { Python.SetTrace(Engine.Get(), null); } catch { }
                Engine.importhook = null;
                lock (runs) if (runs.TryGetValue(mb, out var r) && r == this) runs.Remove(mb);
                finished = true;
                toMain.Release();
            }
        }

        static Exception Convert(Exception e)
        {
            if (e is Stop) return null;
            var ops = Engine.Get().GetService<ExceptionOperations>();
            ops.GetExceptionMessage(e, out string message, out string type);
            var frames = ops.GetStackFrames(e);
            string line = frames.Count > 0 ? " (line " + frames[frames.Count - 1].GetFileLineNumber() + ")" : "";
            return new PythonException(message + line);
        }

        void Gate()
        {
            toMain.Release();
            while (!stopped && !toScript.Wait(50))
                if (mb == null || Time.time - lastStep > StalledAfter) stopped = true;
            if (stopped) throw new Stop();
        }

        object OnMain(Func<object> f)
        {
            if (stopped) throw new Stop();
            call = f;
            Gate();
            if (callError != null) { var e = callError; callError = null; throw e; }
            return callResult;
        }

        void Step()
        {
            if (stopped) throw new Stop();
            if (++lines >= LinesPerFrame) { lines = 0; Gate(); }
        }

        void Sleep(double seconds)
        {
            if (stopped) throw new Stop();
            lines = 0;
            // Negative lengths are clamped to zero and the script carries on, whereas Python's
            // time.sleep raises ValueError for them.
            sleepFor = (float)Math.Max(0, seconds);
            Gate();
        }

        object Device(string name, object args, object kwargs)
        {
            var a = Values.Arguments(args);
            var k = Values.Named(kwargs);
            return Values.ToPython(OnMain(() => ((IFunction)env.GetValue(name)).Apply(name, mb, env, a, k)));
        }

        static double Clock() => (double)(decimal)Time.time;

        void Print(string s) => OnMain(() => Cout(s));

        object Cout(string s)
        {
            var cout = mb.GetType().GetMethod("cout", new[] { typeof(string) });
            if (cout != null) cout.Invoke(mb, new object[] { s });
            Debug.Log(s.TrimEnd('\n'));
            return null;
        }

        object Import(string name)
        {
            var d = new PythonDictionary();
            if (name == "time")
            {
                // Here time.sleep hands the frame back and resumes only once MoveNext sees Unity's
                // game time pass the end of the pause, instead of blocking for wall-clock seconds
                // as Python's time.sleep does.
                d["sleep"] = new Action<double>(Sleep);
                // Both time.time and time.clock give Unity's Time.time, seconds of game time since
                // start, unlike Python, where time.time counts seconds since the Unix epoch.
                d["clock"] = d["time"] = new Func<double>(Clock);
            }
            else
            {
                bool known = (bool)OnMain(() => Modules.Load(mb, name));
                var fns = Modules.Functions(env, name);
                if (!known && fns.Count == 0) return null;
                Func<string, object, object, object> device = Device;
                foreach (var f in fns) d[f] = Engine.Helper("_mkfn", device, name + "_" + f);
            }
            return Engine.Helper("_mkmod", name, d);
        }
    }
}
