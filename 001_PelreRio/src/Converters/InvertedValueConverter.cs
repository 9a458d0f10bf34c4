using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Inverts a value, both ways: a bool is negated and a number changes sign (a card charge of
    /// -150 shows as 150). Other values pass through.
    /// </summary>
    public class InvertedValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Invert(value);

        private static object Invert(object value)
        {
            switch (value)
            {
                case bool flag:
                    return !flag;
                case int number:
                    return -number;
                case long number:
                    return -number;
                case float number:
                    return -number;
                case double number:
                    return -number;
                case decimal number:
                    return -number;
                default:
                    return value;
            }
        }
    }
}
