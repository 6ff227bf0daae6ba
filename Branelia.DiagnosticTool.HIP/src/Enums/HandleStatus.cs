namespace Branelia.DiagnosticTool.HIP.Enums
{
    /// <summary>
    /// The values are explicit, so reordering members keeps each name's number; changing a
    /// number changes which name that number stands for.
    /// </summary>
    public enum HandleStatus
    {
        Offline = 0,
        Idle = 1,
        ClockwiseSlow = 2,
        ClockwiseFast = 3,
        CounterclockwiseSlow = 4,
        CounterclockwiseFast = 5,
        FastUnknown = 6,
        Stalled = 7,
        Error = 8,
        /// <summary>
        /// No handle status to show: the instruction icon is hidden.
        /// </summary>
        None = -1
    }
}
