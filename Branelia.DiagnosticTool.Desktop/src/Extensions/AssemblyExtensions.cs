/*
 * Reads the link time that the PE/COFF header of an assembly file records, as a UTC DateTime.
 */
using System;
using System.IO;
using System.Reflection;

namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class AssemblyExtensions
    {
        public static DateTime GetLinkerTimestampUtc(this Assembly assembly)
        {
            return GetLinkerTimestampUtc(assembly.Location);
        }

        public static DateTime GetLinkerTimestampUtc(string filePath)
        {
            // Only the first 2048 bytes are read, so the PE header must begin within them.
            var assemblyBytes = new byte[2048];
            using var file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            file.Read(assemblyBytes, 0, assemblyBytes.Length);
            // Offset 60 of the DOS header holds the file offset of the PE signature. TimeDateStamp
            // sits 8 bytes past it, after the 4-byte signature, Machine and NumberOfSections.
            var offset = BitConverter.ToInt32(assemblyBytes, 60);
            var secondsSince1970 = BitConverter.ToInt32(assemblyBytes, offset + 8);

            // TimeDateStamp counts seconds since the Unix epoch, so it is added to 1970-01-01 UTC.
            var timestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            timestamp = timestamp.AddSeconds(secondsSince1970);
            return timestamp;
        }
    }
}
