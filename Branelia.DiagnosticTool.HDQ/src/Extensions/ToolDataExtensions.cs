/*
 * Computes the byte size of a fixed-layout IToolData record from the offsets and widths in its
 * HDQStructuredData attributes.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Branelia.DiagnosticTool.HDQ.Attributes;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HDQ.Extensions
{
    public static class ToolDataExtensions
    {
        public static int GetFootprint(this Type t)
        {
            int footprint = 0;

            // A type that does not implement IToolData fails with a SerializationException before
            // any property is read.
            if (!typeof(IToolData).IsAssignableFrom(t))
            {
                throw new SerializationException($"Type '{t.Name}' does not implement IToolData");
            }

            var dataPropertyList = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach(var property in dataPropertyList)
            {
                var attr = property.GetCustomAttributes(typeof(HDQStructuredDataAttribute), false).FirstOrDefault() as HDQStructuredDataAttribute;

                if (attr != null)
                {
                    // The size is the furthest end of any field, not the sum of widths, so gaps
                    // between fields still count; LoggingDataStruct's last field at 318 with width
                    // 2 gives 320. A type with no marked public instance property yields 0.
                    int end = attr.Index + attr.ByteLength;
                    footprint = Math.Max(footprint, end);
                }
            }

            return footprint;
        }
    }
}
