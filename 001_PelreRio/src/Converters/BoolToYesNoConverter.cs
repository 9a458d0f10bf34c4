/*
 * Shows a flag as the localized yes or no word and reads that word back.
 */
using System;
using System.Globalization;
using PelreRio.Languages;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Bool to the localized "Yes" / "No".
    /// </summary>
    public class BoolToYesNoConverter : IValueConverter
    {
        /// <summary>
        /// Null or a non-bool value shows No.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? AppResources.Yes : AppResources.No;

        /// <summary>
        /// Only text equal to AppResources.Yes, ignoring case, gives true; any other text or a
        /// non-string gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Equals(value as string, AppResources.Yes, StringComparison.OrdinalIgnoreCase);
    }
}
