using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Display name to the brush of its initials circle: a colour from a fixed palette, always the
    /// same for the same name.
    /// </summary>
    public class DisplayNameToBrushColor : IValueConverter
    {
        private static readonly Color[] _palette =
        {
            Color.FromHex("#24358F"),
            Color.FromHex("#0A5CD2"),
            Color.FromHex("#003399"),
            Color.FromHex("#1877F2"),
            Color.FromHex("#4285F4"),
            Color.FromHex("#011339")
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = (value as string ?? string.Empty).Trim().ToUpperInvariant();
            // string.GetHashCode differs between runs, so the index comes from the characters.
            var sum = 0;
            foreach (var c in name)
                sum += c;
            return new SolidColorBrush(_palette[sum % _palette.Length]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
