// Stand-in for the PythonSharp fork's Machine, environment, IContext and IFunction, written from this project's callers (over IronPython).
using System.Collections.Generic;
using UnityEngine;
using PythonSharp.Language;

namespace PythonSharp
{
    public class Machine
    {
        public BindingEnvironment Environment { get; } = new BindingEnvironment();
        public BindingEnvironment environment => Environment;
    }
}

namespace PythonSharp.Language
{
    public interface IContext
    {
        object GetValue(string name);
        void SetValue(string name, object value);
    }

    public interface IFunction
    {
        object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments);
    }

    public class BindingEnvironment : IContext
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public object GetValue(string name) => values.TryGetValue(name, out var v) ? v : null;
        public void SetValue(string name, object value) => values[name] = value;
        public bool HasValue(string name) => values.ContainsKey(name);
        public ICollection<string> GetNames() => values.Keys;
    }
}
