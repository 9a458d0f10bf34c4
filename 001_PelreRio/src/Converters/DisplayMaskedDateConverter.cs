using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Card due date as "MM/YY": the digits get a slash after the month, both ways, so the view
    /// model always holds the month before the slash ("1226" → "12/26").
    /// </summary>
    public class DisplayMaskedDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Mask(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Mask(value as string);

        private static string Mask(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var digits = new string(text.Where(char.IsDigit).ToArray());
            // The slash is added only once a year digit follows, so deleting back over it works.
            return digits.Length > 2 ? $"{digits.Substring(0, 2)}/{digits.Substring(2)}" : digits;
        }
    }
}
