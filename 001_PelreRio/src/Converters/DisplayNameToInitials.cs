using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Display name to upper-case initials of its first and last words: "Ana Perez" → "AP",
    /// "Ana Maria Lopez" → "AL", "Ana" → "A".
    /// </summary>
    public class DisplayNameToInitials : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = (value as string ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;

            var initials = words.Length == 1
                ? words[0].Substring(0, 1)
                : words[0].Substring(0, 1) + words[words.Length - 1].Substring(0, 1);
            return initials.ToUpper(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
