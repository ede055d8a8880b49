// Stand-in for the PythonSharp fork's exceptions (TypeError, SyntaxError), written from this project's callers.
using System;

namespace PythonSharp.Exceptions
{
    // ipython and CoroutineWithData print the text between the first ':' and the first "\r\n  at" line.
    public class PythonException : Exception
    {
        public PythonException(string message) : base(message) { }
        protected virtual string Where => "PythonSharp.Machine";
        public override string ToString() => GetType().FullName + ": " + Message + "\r\n  at " + Where;
    }

    public class TypeError : PythonException
    {
        public TypeError(string message) : base(message) { }
    }

    public class SyntaxError : PythonException
    {
        public SyntaxError(string message) : base(message) { }
        protected override string Where => "PythonSharp.Compiler.Parser";
    }
}
