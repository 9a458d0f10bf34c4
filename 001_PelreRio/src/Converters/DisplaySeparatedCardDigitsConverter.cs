/*
 * Formats a card number for an Entry in groups of four and strips the spacing again when the text
 * flows back to the view model.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Card number shown in groups of four ("4111 1111 1111 1111"); back to the view model without
    /// the spaces.
    /// </summary>
    public class DisplaySeparatedCardDigitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // Null and empty text pass through unchanged.
            if (string.IsNullOrEmpty(text))
                return text;

            // Existing spaces are removed first, so regrouping text that is already grouped gives
            // the same result.
            var compact = RemoveSpaces(text);
            var grouped = new StringBuilder();
            for (var i = 0; i < compact.Length; i++)
            {
                // A space goes before every fourth character after the first: 16 digits give four
                // groups, and 19 digits leave a last group of three.
                if (i > 0 && i % 4 == 0)
                    grouped.Append(' ');
                grouped.Append(compact[i]);
            }
            return grouped.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string text ? RemoveSpaces(text) : value;

        private static string RemoveSpaces(string text)
            => new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }
}
