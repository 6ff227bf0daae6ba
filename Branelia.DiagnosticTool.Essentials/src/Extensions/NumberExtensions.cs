using System;

namespace Branelia.DiagnosticTool.Essentials.Extensions
{
    /// <summary>
    /// Keeps a measured value inside the range a gauge or field can show.
    /// </summary>
    public static class NumberExtensions
    {
        public static double LimitDouble(this double value, double min, double max) => Math.Min(Math.Max(value, min), max);

        public static int LimitInt(this int value, int min, int max) => Math.Min(Math.Max(value, min), max);
    }
}
