/*
 * Message classes for an inspection's lifecycle. A started message carries the inspection that
 * began, the finished and abort messages carry nothing, and an answered message carries the
 * inspection whose answer changed.
 */
using Branelia.DiagnosticTool.Desktop.ViewModels.HIP;
using Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck;

namespace Branelia.DiagnosticTool.Desktop.Messages.HIP
{
    /// <summary>
    /// A diagnostic inspection started; the HIP main page shows the HIP one.
    /// </summary>
    public class DiagnosticStartedMessage
    {
        /// <summary>
        /// Each constructor fills only one of the two inspection properties and leaves the other
        /// null. A receiver can tell the kind of inspection by which property is set.
        /// </summary>
        public DiagnosticStartedMessage(HIPDiagnosticInspectionObservable diagnosticInspection)
        {
            DiagnosticInspection = diagnosticInspection;
        }

        public DiagnosticStartedMessage(ToolCheckDiagnosticInspectionObservable toolCheckDiagnosticInspection)
        {
            ToolCheckDiagnosticInspection = toolCheckDiagnosticInspection;
        }

        public HIPDiagnosticInspectionObservable DiagnosticInspection { get; }

        public ToolCheckDiagnosticInspectionObservable ToolCheckDiagnosticInspection { get; }
    }

    public class DiagnosticFinishedMessage
    {
    }

    public class DiagnosticAbortMessage
    {
    }

    /// <summary>
    /// An inspection's answer was set.
    /// </summary>
    public class QuestionAnsweredMessage
    {
        public QuestionAnsweredMessage(HIPInspectionObservable inspection)
        {
            Inspection = inspection;
        }

        public HIPInspectionObservable Inspection { get; }
    }
}
