/*
 * Tests bits in raw numeric readings against masks.
 */
namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class BitmaskExtensions
    {
        /// <summary>
        /// The ushort cast keeps the 16 raw bits of a negative value; for example, -1 becomes
        /// 0xFFFF and matches any mask in that range.
        /// </summary>
        public static bool CheckWithBitmask(this short value, int mask) => ((ushort)value & mask) > 0;

        public static bool CheckWithBitmask(this double value, int mask) => ((uint)value & mask) > 0;

        /// <summary>
        /// True when bit 0x800 is clear, false when it is set.
        /// </summary>
        public static bool CheckWithHasPressureSensorBitmask(this short value) => !((value & 0x800) != 0);
    }
}
