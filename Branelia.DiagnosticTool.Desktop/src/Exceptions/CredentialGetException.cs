/*
 * Exception type with no extra state; it can be created with or without a message for the base
 * Exception.
 */
using System;

namespace Branelia.DiagnosticTool.Desktop.Exceptions
{
    public class CredentialGetException : Exception
    {
        public CredentialGetException()
        {
        }

        public CredentialGetException(string message)
            : base(message)
        {
        }
    }
}
