// Stands in for the string decryptor of the obfuscated build, which exists nowhere. It decodes
// nothing: it is here only so that the callers compile, and every call fails.
using System;

namespace A
{
    internal static class StringDecryptor
    {
        internal static string Decrypt(int id)
        {
            throw new NotSupportedException("Hidden string " + id + " is not decoded");
        }
    }
}
