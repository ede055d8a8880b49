// Stand-in for the PythonSharp fork's interpreter core: one IronPython engine (with line tracing) and the Python-side helpers.
using System;
using System.Collections.Generic;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace PythonSharp.Library
{
    public static class Engine
    {
        static ScriptEngine engine;
        static ScriptScope helpers;
        static readonly object gate = new object();
        [ThreadStatic] internal static Func<string, object> importhook;

        /// <summary>
        /// This print ignores file and flush, always passing the text to the run's callback, unlike
        /// Python's print, which writes to file when given.
        /// </summary>
        const string prelude =
@"import builtins, sys
_M = type(sys)
_orig = builtins.__import__
def _imp(name, globals=None, locals=None, fromlist=(), level=0):
    m = _hook(name) if level == 0 else None
    return _orig(name, globals, locals, fromlist, level) if m is None else m
builtins.__import__ = _imp
def _mkfn(call, n):
    def f(*a, **k): return call(n, a, k)
    f.__name__ = n
    return f
def _mkmod(name, d):
    m = _M(name)
    for k in d.keys(): setattr(m, k, d[k])
    return m
def _mkprint(out):
    def print(*a, sep=' ', end='\n', file=None, flush=False): out(sep.join(str(x) for x in a) + end)
    return print
";

        public static ScriptEngine Get()
        {
            lock (gate)
            {
                if (engine != null) return engine;
                engine = Python.CreateEngine(new Dictionary<string, object> { ["Tracing"] = true });
                helpers = engine.CreateScope();
                helpers.SetVariable("_hook", new Func<string, object>(n => importhook?.Invoke(n)));
                engine.Execute(prelude, helpers);
                return engine;
            }
        }

        internal static object Helper(string name, params object[] args) => engine.Operations.Invoke(helpers.GetVariable(name), args);
    }
}
