/*
 * Bundles battery and tool readings, either or both, with references to the section and inspection
 * they belong to.
 */
namespace Branelia.DiagnosticTool.HIP.HDQModels
{
    public class SnapShot
    {
        public SnapShot(BatterySnapShotData battery)
        {
            Battery = battery;
        }
        public SnapShot(ToolSnapShotData tool)
        {
            Tool = tool;
        }
        public SnapShot(BatterySnapShotData battery, ToolSnapShotData tool)
        {
            Battery = battery;
            Tool = tool;
        }

        public string SectionReference { get; set; }
        public string InspectionReference { get; set; }
        /// <summary>
        /// Private setter: fixed by the constructor; a one-argument constructor leaves the other
        /// reading null.
        /// </summary>
        public BatterySnapShotData Battery { get; private set; }
        public ToolSnapShotData Tool { get; private set; }
    }

}
