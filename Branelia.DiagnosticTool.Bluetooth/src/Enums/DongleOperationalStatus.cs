namespace Branelia.DiagnosticTool.Bluetooth.Enums
{
    /// <summary>
    /// Stored as a single byte, so each value must stay within 0 to 255 and match the byte the
    /// dongle reports.
    /// </summary>
    public enum DongleOperationalStatus : byte
    {
        /// <summary>
        /// Normal (no barring at all)
        /// </summary>
        Normal = 0x00,
        /// <summary>
        /// No physical connection to Pentheon is made yet. Pentheon is locked.
        /// </summary>
        Locked = 0x01,
        /// <summary>
        /// Cannot be accessed due to ongoing process from another phone.
        /// </summary>
        Busy = 0x02
    }
}
