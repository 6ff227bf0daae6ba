// Stands in for the embedded-assembly reader of the obfuscated build, which exists nowhere. It
// decodes nothing: it is here only so that HIPDiagnosticCompilerResolveHelper compiles, and every
// call fails.
using System;
using System.IO;

namespace A
{
    internal static class StreamExtensions
    {
        internal static byte[] ReadToEnd(this Stream stream, int key)
        {
            throw new NotSupportedException("Embedded assembly is not decoded");
        }
    }
}
