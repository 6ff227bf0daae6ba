/*
 * Converts fixed-point values with 24 fractional bits to whole units, optionally scaled by 1000.
 */
namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class IQExtensions
    {
        /// <summary>
        /// 2^24, which is 16777216.
        /// </summary>
        public const float IQ24 = (1 << 24);

        private static float FromIQ24(long value) => value / IQ24;

        /// <summary>
        /// Zero returns at once without conversion; other values are divided by 2^24 and truncated.
        /// </summary>
        public static uint FromIQ(this uint value) => value == 0 ? value : (uint)FromIQ24(value);

        /// <summary>
        /// Example: 25165824 / 16777216 = 1.5, times 1000 gives 1500.
        /// </summary>
        public static int FromIQFromKilo(this int value) => value == 0 ? value : (int)(FromIQ24(value) * 1000);

        public static uint FromIQFromKilo(this uint value) => value == 0 ? value : (uint)(FromIQ24(value) * 1000);
    }
}
