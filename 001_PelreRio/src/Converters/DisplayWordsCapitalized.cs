/*
 * Capitalizes each word for display only; the back direction returns the text as typed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Text shown with each word capitalized ("ana MARIA" → "Ana Maria"); back unchanged.
    /// </summary>
    public class DisplayWordsCapitalized : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return text;

            var usedCulture = culture ?? CultureInfo.CurrentCulture;
            // Lower-casing comes first because ToTitleCase leaves words written fully in capitals
            // unchanged. Both steps use the binding's culture, or the current culture when none is
            // given.
            return usedCulture.TextInfo.ToTitleCase(text.ToLower(usedCulture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value;
    }
}
