/*
 * Plain data holder recording whether one question within a section passed, with remarks and
 * untyped diagnostic data.
 */
using System;

namespace Branelia.DiagnosticTool.HIP.Model
{
    public class HIPInspectionResult
    {
        public String SectionReference { get; set; }
        public String QuestionReference { get; set; }
        public bool Passed { get; set; }
        public string Remarks { get; set; }
        public object DiagnosticInformation { get; set; }
    }
}
