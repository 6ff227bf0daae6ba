/*
 * Minimal models that each bind a single parameter: Power for the rescue tool and BatteryStatus
 * for the battery.
 */
using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolModels
{
    [HDQTool("rescuetool")]
    public class RescueToolPresenceCheck : IToolModel
    {
        [HDQParameter]
        public int Power { get; internal set; }
    }

    [HDQTool("battery")]
    public class BatteryPresenceCheck : IToolModel
    {
        [HDQParameter]
        public double BatteryStatus { get; internal set; }
    }
}
