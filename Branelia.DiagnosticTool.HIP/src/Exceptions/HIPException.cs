using System;
using System.Runtime.Serialization;

namespace Branelia.DiagnosticTool.HIP.Exceptions
{
    /// <summary>
    /// An Exception that indicates a HIP exception occurred.
    /// </summary>
    public class HIPException : Exception
    {
        /// <summary>
        /// Initialize the exception.
        /// </summary>
        public HIPException() : base()
        {
        }

        /// <summary>
        /// Initialize the exception with the given message.
        /// </summary>
        public HIPException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initialize the exception with a message and the inner exception that was the cause of this exception.
        /// </summary>
        public HIPException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HIPException"/> class.
        /// </summary>
        protected HIPException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
