/*
 * Holds script-side types: the internal tool-state contract shared by SpeedData and
 * ToolSnapShotData, and the exception for failed dynamic compilation.
 */
using Branelia.DiagnosticTool.HDQ;
using System;
using System.CodeDom.Compiler;
using System.Text;

namespace Branelia.DiagnosticTool.HIP.ScriptModels
{
    interface IToolStateModel
    {
        int ToolState { get; set; }
    }
    public class DynamicCompilationErrorException : Exception
    {
        public DynamicCompilationErrorException(CompilerErrorCollection errors) : base()
        {
            StringBuilder sb = new StringBuilder();
            foreach (CompilerError error in errors)
            {
                // One tab-separated line per error: line, error number, text.
                sb.AppendLine(string.Format("{0}\t{1}\t{2}", error.Line, error.ErrorNumber, error.ErrorText));
            }
            throw new DynamicCompilationErrorException(sb.ToString());
        }

        /// <summary>
        /// Carries the formatted error text as Message.
        /// </summary>
        public DynamicCompilationErrorException(string message) : base(message) { }
    }

}
