// Stand-in for the PythonSharp fork's Parser: compiles the program with IronPython; syntax errors become PythonSharp SyntaxError.
using System.Runtime.CompilerServices;
using Microsoft.Scripting;
using PythonSharp.Commands;

namespace PythonSharp.Compiler
{
    public class Parser
    {
        readonly string source;
        public Parser(string source) { this.source = source; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICommand CompileCommandList()
        {
            var engine = Library.Engine.Get();
            try
            {
                return new ProgramCommand(engine.CreateScriptSourceFromString(source, SourceCodeKind.File).Compile());
            }
            catch (SyntaxErrorException e)
            {
                throw new Exceptions.SyntaxError(e.Message + " (line " + e.Line + ")");
            }
        }
    }
}
