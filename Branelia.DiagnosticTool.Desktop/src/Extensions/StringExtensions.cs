/*
 * Parses comma-separated numeric text into WPF layout values: a Thickness margin or a 3D vector.
 * Blank or wrongly sized input falls back to zero.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Branelia.DiagnosticTool.Desktop.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// "1,2,3,4" gives left 1, top 2, right 3, bottom 4, and "5" gives a uniform 5. Null,
        /// blank, other part counts and an unparsable single value all give Thickness(0).
        /// </summary>
        public static Thickness ToMargin(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                string[] valuesAsStringArray = value.Split(',');
                if (valuesAsStringArray.Length == 4)
                {
                    // Unlike the single-value case, the four-value form uses double.Parse, so a
                    // bad part throws a FormatException instead of falling back. Parsing uses the
                    // current culture.
                    double left = double.Parse(valuesAsStringArray[0]);
                    double top = double.Parse(valuesAsStringArray[1]);
                    double right = double.Parse(valuesAsStringArray[2]);
                    double bottom = double.Parse(valuesAsStringArray[3]);

                    return new Thickness(left, top, right, bottom);
                }
                else if (valuesAsStringArray.Length == 1)
                {
                    if (double.TryParse(valuesAsStringArray[0], out double margin))
                    {
                        return new Thickness(margin);
                    }
                }
            }
            return new Thickness(0);
        }

        /// <summary>
        /// "0,1,0" gives (0,1,0). Null, blank or a count other than three gives the zero vector.
        /// </summary>
        public static Vector3D ToVector3D(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                string[] valuesAsStringArray = value.Split(',');
                if (valuesAsStringArray.Length == 3)
                {
                    // A part that does not parse throws a FormatException; parsing uses the
                    // current culture.
                    double x = double.Parse(valuesAsStringArray[0]);
                    double y = double.Parse(valuesAsStringArray[1]);
                    double z = double.Parse(valuesAsStringArray[2]);

                    return new Vector3D(x, y, z);
                }
            }
            return new Vector3D(0, 0, 0);
        }
    }
}
