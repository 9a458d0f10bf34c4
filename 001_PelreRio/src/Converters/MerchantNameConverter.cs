using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Card merchant name as sent by the processor ("MERCADO   LIBRE ") to a tidy title
    /// ("Mercado Libre"): spaces collapsed, each word capitalized.
    /// </summary>
    public class MerchantNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = (value as string ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;

            var usedCulture = culture ?? CultureInfo.CurrentCulture;
            return usedCulture.TextInfo.ToTitleCase(string.Join(" ", words.Select(w => w.ToLower(usedCulture))));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value;
    }
}
