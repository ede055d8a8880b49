// Stand-in for the PythonSharp fork's import of device modules: `import X` raises the program's getimports/importloaded hooks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PythonSharp.DataModel
{
    public static class Modules
    {
        // Asks each handler of the behaviour's externgetimports event for its module names; the handler of
        // externimportloaded with the same target (else the one subscribed at the same rank) is told the position of `name`. Returns whether one knew it.
        public static bool Load(MonoBehaviour mb, string name)
        {
            bool found = false;
            var gets = Handlers(mb, "externgetimports");
            var loads = Handlers(mb, "externimportloaded");
            for (int i = 0; i < gets.Length; i++)
            {
                var a = new object[] { null };
                Invoke(gets[i], a);
                int pos = a[0] is string[] imports ? Array.IndexOf(imports, name) : -1;
                if (pos < 0) continue;
                found = true;
                var mine = Array.FindAll(loads, l => l.Target == gets[i].Target);
                if (mine.Length == 0 && i < loads.Length) mine = new[] { loads[i] };
                foreach (var l in mine) Invoke(l, new object[] { pos });
            }
            return found;
        }

        static Delegate[] Handlers(object o, string evt)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(evt, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (f.GetValue(o) as Delegate)?.GetInvocationList() ?? Array.Empty<Delegate>();
            }
            return Array.Empty<Delegate>();
        }

        static void Invoke(Delegate d, object[] a)
        {
            try { d.DynamicInvoke(a); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        // The functions that the devices registered as `<name>_<fn>`.
        public static List<string> Functions(Language.BindingEnvironment env, string name)
        {
            var l = new List<string>();
            foreach (var k in env.values.Keys)
                if (k.StartsWith(name + "_") && env.values[k] is Language.IFunction) l.Add(k.Substring(name.Length + 1));
            return l;
        }
    }
}
