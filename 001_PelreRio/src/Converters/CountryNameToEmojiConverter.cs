using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Country to its flag emoji. The country lists bind the two-letter ISO code ("AR" → 🇦🇷); a
    /// country name is looked up among the known regions first.
    /// </summary>
    public class CountryNameToEmojiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string)?.Trim();
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var isoCode = text.Length == 2 ? text : FindIsoCode(text);
            if (isoCode == null || !isoCode.All(c => c < 128 && char.IsLetter(c)))
                return string.Empty;

            // A flag is the pair of regional indicator symbols for the code's two letters.
            return string.Concat(isoCode.ToUpperInvariant().Select(c => char.ConvertFromUtf32(0x1F1E6 + c - 'A')));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static string FindIsoCode(string countryName)
        {
            try
            {
                return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                    .Select(c => new RegionInfo(c.Name))
                    .FirstOrDefault(r => string.Equals(r.EnglishName, countryName, StringComparison.OrdinalIgnoreCase)
                                         || string.Equals(r.NativeName, countryName, StringComparison.OrdinalIgnoreCase)
                                         || string.Equals(r.DisplayName, countryName, StringComparison.OrdinalIgnoreCase))
                    ?.TwoLetterISORegionName;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
