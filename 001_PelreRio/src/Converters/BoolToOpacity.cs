/*
 * Maps a selection flag to an opacity, using two levels that XAML can override.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Selected flag to opacity: fully opaque when true, faded when false.
    /// </summary>
    public class BoolToOpacity : IValueConverter
    {
        public double SelectedOpacity { get; set; } = 1d;

        public double UnselectedOpacity { get; set; } = 0.3d;

        /// <summary>
        /// Null or a non-bool value gets UnselectedOpacity.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool selected && selected ? SelectedOpacity : UnselectedOpacity;

        /// <summary>
        /// Any opacity at or above SelectedOpacity reads back as selected; with the defaults 1
        /// gives true and 0.3 gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double opacity && opacity >= SelectedOpacity;
    }
}
