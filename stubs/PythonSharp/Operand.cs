// Stand-in for the PythonSharp fork's value handling: Python values to and from the plain .NET values that devices use.
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

namespace PythonSharp.Operand
{
    public static class Values
    {
        public static object ToNet(object v) => v is BigInteger b ? (b >= int.MinValue && b <= int.MaxValue ? (object)(int)b : (double)b) : v;
        public static object ToPython(object v) => v is float f ? (double)f : v;

        public static List<object> Arguments(object args)
        {
            var l = new List<object>();
            foreach (var a in (IEnumerable)args) l.Add(ToNet(a));
            return l;
        }

        public static Dictionary<string, object> Named(object kwargs)
        {
            var d = new Dictionary<string, object>();
            foreach (DictionaryEntry e in (IDictionary)kwargs) d[e.Key.ToString()] = ToNet(e.Value);
            return d;
        }
    }
}
