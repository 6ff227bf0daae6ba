using A;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP.ScriptModels;
using Branelia.DiagnosticTool.HIP.Model;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Branelia.DiagnosticTool.HIP.RuntimeCompile
{
    public class HIPDiagnosticCompiler
    {
        private const string TEMPLATE_FILE = nameof(Branelia) + "." + nameof(DiagnosticTool) + "." + nameof(HIP) + "." + nameof(RuntimeCompile)
            + "." + "HIPDiagnosticTemplate.cs";

        private const string HIP_ASSEMBLY_FILE = "Branelia.DiagnosticTool.HIP.dll";

        /// <summary>
        /// Wraps the user script inside the embedded class template, directly after the first
        /// "///--INSERT--" marker.
        /// </summary>
        private string GetScript(string userScript)
        {
            using(var classTemplateStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(TEMPLATE_FILE))
            using(var reader = new StreamReader(classTemplateStream)) {

                var script = reader.ReadToEnd();

                var regex = new System.Text.RegularExpressions.Regex(@"\/\/\/--INSERT--");
                var match = regex.Match(script);

                // A template without the marker cannot take the script, so this fails before any
                // compile is attempted.
                if (!match.Success)
                    throw new DynamicCompilationErrorException("Not matching insert token in definition template");

                // The insert happens after the marker's end. For example, if the marker starts at
                // 100, the text goes in at index 113, because the marker is 13 characters long.
                return script.Insert(match.Index + match.Length, userScript);
            }
        }

        /// <summary>
        /// Returns the first compiled type that derives from HIPDiagnostic, or null when the script
        /// defines none.
        /// </summary>
        public Type Compile(string script)
        {
            var fullScript = GetScript(script);
            var provider = CodeDomProvider.CreateProvider("CSharp");

            //Define compiler setting/input
            var compilerParameter = new CompilerParameters();
            // The in-memory assembly is loaded into the current AppDomain, and each call adds
            // another assembly that cannot be unloaded.
            compilerParameter.GenerateInMemory = true;
            compilerParameter.GenerateExecutable = false;

            //Add Reference for HIP project, so it can find HIPDiagnostic type
            compilerParameter.ReferencedAssemblies.Add(typeof(HIPDiagnostic).Assembly.Location);
            //And for the HDQ project, whose IToolModel the HDQModels a script reads implement
            compilerParameter.ReferencedAssemblies.Add(typeof(IToolModel).Assembly.Location);

            //Compile
            var compilerResults = provider.CompileAssemblyFromSource(compilerParameter, fullScript);

            //Throw errors that were encountered
            if (compilerResults.Errors.Count > 0)
            {
                // Any entry, including warnings, counts as an error here, since Errors holds both.
                throw new DynamicCompilationErrorException(compilerResults.Errors);
            }

            //Get diagnostic type
            return compilerResults.CompiledAssembly
                .GetTypes()
                .FirstOrDefault(x => x.IsSubclassOf(typeof(HIPDiagnostic)));
        }
    }
}
