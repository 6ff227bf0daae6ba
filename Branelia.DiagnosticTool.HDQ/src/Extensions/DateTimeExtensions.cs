/*
 * IsAgo is true once dt plus ms milliseconds is at or before the local current time; with ms 0,
 * any dt not in the future qualifies.
 */
using System;

namespace Branelia.DiagnosticTool.HDQ.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool IsAgo(this DateTimeOffset dt, uint ms)
        {
            return dt.AddMilliseconds(ms) <= DateTimeOffset.Now;
        }
    }
}
