/*
 * Maps a bool binding value to one of two values of type T and back again, and three subclasses
 * fix the pair for a double, an int and a WPF Visibility.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Branelia.DiagnosticTool.Desktop.ValueConverters
{
	public class BooleanConverter<T> : IValueConverter
	{
		public BooleanConverter(T trueValue, T falseValue)
		{
			True = trueValue;
			False = falseValue;
		}

		public T True { get; set; }
		public T False { get; set; }

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a boxed true, including null or a non-bool value, yields False.
			return value is bool && (bool)value ? True : False;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a T equal to True maps back to true; every other value, null included, becomes
			// false.
			return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
		}
	}

    public class BooleanToDoubleConverter : BooleanConverter<double>
    {
        /// <summary>
        /// Inverted pairing: true gives 0 and false gives 1.
        /// </summary>
        public BooleanToDoubleConverter() : base(0, 1) { }
    }

    public class BooleanToValueConverter : BooleanConverter<int>
	{
		public BooleanToValueConverter() : base(0, 40) { }
	}

	public class BooleanToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
	{
		/// <summary>
		/// Hidden rather than Collapsed, so a false value hides the element but still reserves its
		/// layout space.
		/// </summary>
		public BooleanToVisibilityConverter() : base(System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden) { }
	}
}
