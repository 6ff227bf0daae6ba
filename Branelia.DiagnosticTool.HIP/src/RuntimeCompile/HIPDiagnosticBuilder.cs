using Branelia.DiagnosticTool.HIP.Model;
using System;

namespace Branelia.DiagnosticTool.HIP.RuntimeCompile
{
    public class HIPDiagnosticBuilder
    {
        private readonly HIPDiagnosticCompiler compiler;

        public HIPDiagnosticBuilder(HIPDiagnosticCompiler compiler)
        {
            this.compiler = compiler;
        }

        /// <summary>
        /// The compiled type must have a constructor that takes the five arguments after the script,
        /// in this order.
        /// </summary>
        public HIPDiagnostic Build(
            string script,
            Guid token,
            int openTime,
            int closeTime,
            string name,
            bool hasPressureSensor)
        {
            var type = compiler.Compile(script);
            // Activator matches the constructor by the runtime types of the arguments. Changing
            // the order or a type here breaks every compiled script.
            return (HIPDiagnostic)Activator.CreateInstance(type, new object[] { token, openTime, closeTime, name, hasPressureSensor });
        }
    }
}
