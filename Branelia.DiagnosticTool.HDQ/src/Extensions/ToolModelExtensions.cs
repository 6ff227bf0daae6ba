/*
 * Reads the tool name from the HDQTool attribute, either from a model instance's runtime type or
 * directly from a Type, with the instance overload delegating to the Type one.
 */
using System;
using System.Linq;
using System.Reflection;

using Branelia.DiagnosticTool.HDQ.Attributes;
using Branelia.DiagnosticTool.HDQ.ToolModels;

namespace Branelia.DiagnosticTool.HDQ.Extensions
{
    public static class ToolModelExtensions
    {
        public static string GetToolName(this IToolModel toolModel)
        {
            return toolModel.GetType().GetToolName();
        }

        public static string GetToolName(this Type t)
        {
            var attr = t.GetCustomAttributes(typeof(HDQToolAttribute), false).FirstOrDefault() as HDQToolAttribute;

            // Only an attribute declared on the type itself counts, since inherit is false; a type
            // without one yields null, so callers must handle null.
            if (attr == null)
            {
                return null;
            }
            else
            {
                return attr.ToolName;
            }
        }
    }
}
