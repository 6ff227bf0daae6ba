/*
 * Builds an IToolData object from a byte block by reflection, with each public property that has
 * [HDQStructuredData] reading ByteLength bytes at start plus its Index. Array properties recurse,
 * so each element is built the same way from its own slice. The block must hold the type's
 * footprint, and property types other than byte, short, ushort, int or uint raise
 * SerializationException.
 */
namespace Branelia.DiagnosticTool.HDQ
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using Attributes;
    using Extensions;
    using ToolModels;

    /// <summary>
    /// Fills IToolData types from a byte block by the [HDQStructuredData(index, length)] of their
    /// properties; numbers are MSB first, arrays hold length / footprint elements.
    /// </summary>
    public class ToolDataSerializer
    {
        public T Deserialize<T>(byte[] data, int start, int len) where T : IToolData
        {
            return (T)Deserialize(typeof(T), data, start, len);
        }

        private object Deserialize(Type t, byte[] data, int start, int len)
        {
            var footprint = t.GetFootprint();
            // A zero footprint is refused, as is a block shorter than the footprint; len is not
            // checked again per property, so each Index plus ByteLength must fit inside it.
            if (footprint == 0 || len < footprint)
            {
                throw new SerializationException($"{len} bytes do not hold a '{t.Name}' of {footprint} bytes");
            }
            // Needs a public parameterless constructor; properties without the attribute keep
            // their defaults.
            var instance = Activator.CreateInstance(t);
            foreach (var property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var attr = property.GetCustomAttribute<HDQStructuredDataAttribute>(false);
                if (attr == null)
                {
                    continue;
                }
                var offset = start + attr.Index;
                var type = property.PropertyType;
                if (type.IsArray)
                {
                    var elementType = type.GetElementType();
                    var size = elementType.GetFootprint();
                    // Element count rounds down: ByteLength 10 with element footprint 4 gives 2
                    // elements, and the last 2 bytes are not read.
                    var array = Array.CreateInstance(elementType, attr.ByteLength / size);
                    for (var i = 0; i < array.Length; i++)
                    {
                        // Each element gets len equal to its footprint, so it passes the check
                        // above exactly.
                        array.SetValue(Deserialize(elementType, data, offset + i * size, size), i);
                    }
                    property.SetValue(instance, array);
                }
                else
                {
                    property.SetValue(instance, ConvertRaw(ByteExtensions.ToInt(data, offset, attr.ByteLength), type));
                }
            }
            return instance;
        }

        private static object ConvertRaw(int raw, Type type)
        {
            // In C#'s default unchecked context only the low bits survive: raw 300 into a byte
            // gives 44, and raw 65535 into a short gives -1.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: return (byte)raw;
                case TypeCode.UInt16: return (ushort)raw;
                case TypeCode.Int16: return (short)raw;
                case TypeCode.UInt32: return (uint)raw;
                case TypeCode.Int32: return raw;
            }
            // Other type codes, such as Int64, Boolean or String, end here.
            throw new SerializationException($"Unsupported structured data type '{type.Name}'");
        }
    }
}
