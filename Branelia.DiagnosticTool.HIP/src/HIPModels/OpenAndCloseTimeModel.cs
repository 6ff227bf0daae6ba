/*
 * Plain data holder with no logic: open and close times as longs, their OpenTimeXml and
 * CloseTimeXml counterparts, and an oil temperature for each.
 */
namespace Branelia.DiagnosticTool.HIP.HIPModels
{
    public class OpenAndCloseTimeModel
    {
        public OpenAndCloseTimeModel()
        {
            
        }

        public double OpenOilTemperature { get; set; }
        public long OpenTime { get; set; }
        public long OpenTimeXml { get; set; }
        public long CloseTime { get; set; }
        public long CloseTimeXml { get; set; }
        public double CloseOilTemperature { get; set; }
    }
}
