using System;

namespace Branelia.DiagnosticTool.HDQ
{
    /// <summary>
    /// Names the tool definition ("rescuetool", "battery") whose requests a model or command uses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HDQToolAttribute : Attribute
    {
        public HDQToolAttribute(string toolName)
        {
            ToolName = toolName;
        }

        public string ToolName { get; private set; }
    }

    /// <summary>
    /// Maps a property to the request descriptor of that name; without a name the property name
    /// is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HDQParameterAttribute : Attribute
    {
        public HDQParameterAttribute(string parameterName = null)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// An error log is read with two requests: the first resets the iterator and gives the number
    /// of events, the second gives the next event each time it is sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HDQErrorLogParameterAttribute : HDQParameterAttribute
    {
        public HDQErrorLogParameterAttribute(string resetIteratorParameterName, string iterateEventLogParameterName)
        {
            ResetIteratorParameterName = resetIteratorParameterName;
            IterateEventLogParameterName = iterateEventLogParameterName;
        }

        public string ResetIteratorParameterName { get; private set; }
        public string IterateEventLogParameterName { get; private set; }
    }
}
