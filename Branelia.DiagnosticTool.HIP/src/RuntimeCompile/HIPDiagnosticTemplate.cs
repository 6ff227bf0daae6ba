using System;
using System.Collections.Generic;
using Branelia.DiagnosticTool.HIP.Enums;
using Branelia.DiagnosticTool.HIP.HDQModels;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Branelia.DiagnosticTool.HIP.Messages;
using Branelia.DiagnosticTool.HIP.Model;

namespace Branelia.DiagnosticTool.HIP.RuntimeCompile
{
    /// <summary>
    /// Class template of a diagnostic script (embedded, compiled at run time by
    /// HIPDiagnosticCompiler). The script goes in after the marker and overrides Run.
    /// </summary>
    public class HIPDiagnosticScript : HIPDiagnostic
    {
        public HIPDiagnosticScript(Guid token, int openTime, int closeTime, string name, bool hasPressureSensor)
            : base(token, openTime, closeTime, name, hasPressureSensor)
        {
        }

        ///--INSERT--
    }
}
