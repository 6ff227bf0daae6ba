/*
 * Carries one double Pressure reading, set by the constructor and read-only from outside.
 */
namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticUpdatePressureGauge
    {
        public DiagnosticUpdatePressureGauge(double pressure)
        {
            Pressure = pressure;
        }

        public double Pressure { get; private set; }
    }
}
