/*
 * Turns a flag into its opposite for bindings, with one expression serving both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Negates a bool, both ways.
    /// </summary>
    public class BoolToNegBool : IValueConverter
    {
        /// <summary>
        /// Null or any non-bool value counts as false, so it yields true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool flag && flag);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool flag && flag);
    }
}
