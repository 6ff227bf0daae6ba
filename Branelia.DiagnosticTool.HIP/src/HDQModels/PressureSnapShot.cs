/*
 * Timestamped pressure value with an identifier, built from a PressureData reading.
 */
namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    public class PressureSnapShot
    {
        public PressureSnapShot(string identifier, PressureData pressureData, long timeInMilliseconds)
        {
            Identifier = identifier;
            // Copies the double, so later changes to the PressureData don't reach this snapshot; a
            // null pressureData throws here.
            Pressure = pressureData.PressureSensor;
            TimeInMilliseconds = timeInMilliseconds;
        }

        public string Identifier { get; set; }
        public double Pressure { get; set; }
        public long TimeInMilliseconds { get; set; }
    }
}
