using System;

namespace Branelia.DiagnosticTool.HDQ
{
    /// <summary>
    /// Raised by ToolService when the HDQ interface is opened or closed.
    /// </summary>
    public class ToolInterfaceEventArgs : EventArgs
    {
        public ToolInterfaceEventArgs(ConnectionStatus status)
        {
            Status = status;
        }

        public ConnectionStatus Status { get; private set; }
    }

    /// <summary>
    /// Raised by HDQService when the set of adapters on the machine changes.
    /// </summary>
    public class HDQInterfaceDetectionEventArgs : EventArgs
    {
    }
}
