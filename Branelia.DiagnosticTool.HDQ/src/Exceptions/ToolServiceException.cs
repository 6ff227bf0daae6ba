/*
 * An exception that carries a FormalReason beside its message, so callers can branch on the
 * reason.
 */
using System;

namespace Branelia.DiagnosticTool.HDQ
{
    /// <summary>
    /// Thrown by ToolService; FormalReason tells callers why without parsing the message.
    /// </summary>
    public class ToolServiceException : Exception
    {
        public enum FormalReason
        {
            HDQInterfaceNotPresent,
            MissingHDQToolAttribute,
            NoHDQStructuredData,
            NoSuchToolDefinition,
            NoToolModelInfo,
            UnsupportedToolModelDataType,
            UnsupportedToolModelPropertyMapping
        }

        public ToolServiceException(string message, FormalReason reason) : base(message)
        {
            Reason = reason;
        }

        /// <summary>
        /// The reason is set once in the constructor; the message is meant for people, and the
        /// reason is meant for code.
        /// </summary>
        public FormalReason Reason { get; private set; }
    }
}
