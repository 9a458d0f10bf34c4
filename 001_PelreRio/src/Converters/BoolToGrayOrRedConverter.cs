using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Error flag to an underline colour: red when true, the app's gray otherwise.
    /// </summary>
    public class BoolToGrayOrRedConverter : IValueConverter
    {
        public static readonly Color Gray = Color.FromHex("#858C94");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool hasError && hasError ? Color.Red : Gray;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Color color && color == Color.Red;
    }
}
