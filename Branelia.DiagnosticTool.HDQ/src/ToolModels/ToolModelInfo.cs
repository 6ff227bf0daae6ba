/*
 * Builds, for one model type, the list of its HDQParameter properties paired with request
 * descriptors from a ToolDefinition. Names are matched ignoring case; a plain parameter gets one
 * descriptor, while an error-log parameter gets two, one for resetting an iterator and one for
 * iterating. Both mapping kinds share IToolModelPropertyMapping, so callers walk Properties as one
 * list and branch on the concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Branelia.DiagnosticTool.HDQ.Model;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    public class ToolModelInfo
    {
        public ToolModelInfo(Type t, ToolDefinition tool, IEnumerable<PropertyInfo> properties)
        {
            Type = t;
            Properties = new List<IToolModelPropertyMapping>();

            // Only the properties passed in are examined, and only those carrying an HDQParameter
            // attribute (or a subclass) declared on the property produce a mapping; all others are
            // skipped.
            foreach (PropertyInfo pi in properties)
            {
                var parameterAttribute = pi.GetCustomAttributes<HDQParameterAttribute>(false).FirstOrDefault();
                if (parameterAttribute != null)
                {
                    // This check must come first: HDQErrorLogParameterAttribute is an
                    // HDQParameterAttribute, so without it an error-log property would take the
                    // plain path.
                    var errorAtt = parameterAttribute as HDQErrorLogParameterAttribute;
                    if (errorAtt != null)
                    {
                        // FirstOrDefault gives null when no name matches, so either descriptor in
                        // the mapping can be null; if names repeat, the first in
                        // RequestDescriptors wins.
                        var resetIterator = tool.RequestDescriptors
                            .Where(d => d.Name.ToLowerInvariant() == errorAtt.ResetIteratorParameterName.ToLowerInvariant())
                            .FirstOrDefault();

                        var iterate = tool.RequestDescriptors
                            .Where(d => d.Name.ToLowerInvariant() == errorAtt.IterateEventLogParameterName.ToLowerInvariant())
                            .FirstOrDefault();

                        Properties.Add(new ToolModelErrorLogPropertyMapping(pi, resetIterator, iterate));
                    }
                    else
                    {
                        // A blank or missing ParameterName falls back to the property name; for
                        // example, Power on RescueToolData looks for a descriptor named power in
                        // any case.
                        var parameterName = string.IsNullOrWhiteSpace(parameterAttribute.ParameterName) ? pi.Name : parameterAttribute.ParameterName;
                        var descriptor = tool.RequestDescriptors
                            .Where(d => d.Name.ToLowerInvariant() == parameterName.ToLowerInvariant())
                            .FirstOrDefault();

                        Properties.Add(new ToolModelPropertyMapping(pi, descriptor));
                    }
                }
            }
        }

        public Type Type { get; internal set; }
        
        /// <summary>
        /// Public field, filled by the constructor in the order the properties were supplied.
        /// </summary>
        public List<IToolModelPropertyMapping> Properties;

        public class ToolModelPropertyMapping : IToolModelPropertyMapping
        {
            public ToolModelPropertyMapping(PropertyInfo property, ToolRequestDescriptor descriptor)
            {
                PropertyInfo = property;
                RequestDescriptor = descriptor;
            }

            public PropertyInfo PropertyInfo { get; set; }
            public ToolRequestDescriptor RequestDescriptor { get; set; }
        }

        public class ToolModelErrorLogPropertyMapping : IToolModelPropertyMapping
        {
            public ToolModelErrorLogPropertyMapping(PropertyInfo propertyInfo, ToolRequestDescriptor resetIteratorDescriptor, ToolRequestDescriptor iterateDescriptor)
            {
                PropertyInfo = propertyInfo;
                ResetIteratorDescriptor = resetIteratorDescriptor;
                IterateDescriptor = iterateDescriptor;
            }

            public PropertyInfo PropertyInfo { get; set; }
            public ToolRequestDescriptor ResetIteratorDescriptor { get; set; }
            public ToolRequestDescriptor IterateDescriptor { get; set; }
        }
 
        public interface IToolModelPropertyMapping
        {
            PropertyInfo PropertyInfo { get; set; }
        }
    }
}
