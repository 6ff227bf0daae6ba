/*
 * Wraps one OpenAndCloseTimeModel set in the constructor, with a private setter; the model is held
 * by reference, so its own properties stay writable.
 */
using Branelia.DiagnosticTool.HIP.HIPModels;

namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticOpenAndCloseTimeMessage
    {
        public DiagnosticOpenAndCloseTimeMessage(OpenAndCloseTimeModel openAndCloseTimeModel)
        {
            OpenAndCloseTimeModel = openAndCloseTimeModel;
        }
        public OpenAndCloseTimeModel OpenAndCloseTimeModel { get; private set; }
    }
}
