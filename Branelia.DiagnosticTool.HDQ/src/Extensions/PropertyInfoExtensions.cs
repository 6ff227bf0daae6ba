/*
 * Reports whether a property carries an attribute whose type is T or derives from T, by scanning
 * its CustomAttributes data.
 */
using System.Linq;
using System.Reflection;

namespace Branelia.DiagnosticTool.HDQ.Extensions
{
    public static class PropertyInfoExtensions
    {
        public static bool HasAttribute<T>(this PropertyInfo pi)
        {
            return pi.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(T) || a.AttributeType.IsSubclassOf(typeof(T))) != null;
        }
    }
}
