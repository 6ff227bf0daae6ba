using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using System.Linq;

namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    /// <summary>
    /// This model is fetched on its own, holding just the oil temperature.
    /// </summary>
    [HDQTool("rescuetool")]
    public class TemperatureData : IToolModel
    {
        // Note: The members of this model are expected to be a subset of the parameters that are intended to be fetched from the tool simultaneously
        [HDQParameter("TOil")]
        public double OilTemperature { get; set; }
    }
}
