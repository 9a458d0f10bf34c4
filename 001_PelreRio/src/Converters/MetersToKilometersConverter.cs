/*
 * Shows a distance in meters as kilometers and turns an edited kilometer value back into whole
 * meters.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Distance in meters to kilometers, rounded to one decimal (2450 → 2.5).
    /// </summary>
    public class MetersToKilometersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null shows as zero kilometers.
            if (value == null)
                return 0d;

            try
            {
                var meters = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // 1049 m is 1.049 km, which rounds to 1.0.
                return Math.Round(meters / 1000d, 1, MidpointRounding.AwayFromZero);
            }
            catch (Exception)
            {
                // A value that cannot be converted to a number is returned as it is.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double kilometers ? (long)Math.Round(kilometers * 1000d) : value;
    }
}
