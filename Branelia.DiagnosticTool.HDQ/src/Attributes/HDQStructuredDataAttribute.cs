/*
 * Marks a property with its byte offset and width inside a fixed-layout record; GetFootprint takes
 * the largest offset plus width as the record size.
 */
using System;

namespace Branelia.DiagnosticTool.HDQ.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class HDQStructuredDataAttribute : Attribute
    {
        public HDQStructuredDataAttribute(int index, int byteLength)
        {
            Index = index;
            ByteLength = byteLength;
        }

        public int Index { get; private set; }
        public int ByteLength { get; private set; }
    }
}
