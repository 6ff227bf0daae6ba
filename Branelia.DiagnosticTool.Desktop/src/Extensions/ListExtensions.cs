/*
 * Splits a list into consecutive chunks of a fixed size.
 */
using System.Collections.Generic;
using System.Linq;

namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Items are grouped by index divided by chunkSize, so 5 items with size 2 give
        /// [a,b],[c,d],[e]. An empty list gives an empty result, and a chunkSize of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
