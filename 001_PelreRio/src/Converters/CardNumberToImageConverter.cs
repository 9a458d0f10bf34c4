/*
 * Picks a card brand picture from the number's leading digits. Convert strips the number to
 * digits, ImageFor tests the brand prefixes in a fixed order, and InRange compares a numeric
 * prefix of a given length against a range. The first matching test wins. A brand property left
 * unset in XAML makes ImageFor return null for that brand, so NotRecognized is shown instead.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Card number (spaces allowed) to the picture of its brand, told by the number's prefix. The
    /// pictures are set from XAML; NotRecognized is used for an empty or unknown number.
    /// </summary>
    public class CardNumberToImageConverter : IValueConverter
    {
        public ImageSource Amex { get; set; }

        public ImageSource Dinners { get; set; }

        public ImageSource Discover { get; set; }

        public ImageSource JCB { get; set; }

        public ImageSource MasterCard { get; set; }

        public ImageSource Visa { get; set; }

        public ImageSource NotRecognized { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Spaces, dashes and any other non-digit characters are dropped before matching; null
            // becomes an empty text.
            var digits = new string((value?.ToString() ?? string.Empty).Where(char.IsDigit).ToArray());
            return ImageFor(digits) ?? NotRecognized;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private ImageSource ImageFor(string digits)
        {
            if (digits.Length == 0)
                return null;
            if (digits.StartsWith("4", StringComparison.Ordinal))
                return Visa;
            if (digits.StartsWith("34", StringComparison.Ordinal) || digits.StartsWith("37", StringComparison.Ordinal))
                return Amex;
            // The two-digit prefix of 5412… is 54, inside 51–55, so it is MasterCard; the
            // four-digit prefix of 2300… is 2300, inside 2221–2720.
            if (InRange(digits, 2, 51, 55) || InRange(digits, 4, 2221, 2720))
                return MasterCard;
            if (digits.StartsWith("36", StringComparison.Ordinal) || digits.StartsWith("38", StringComparison.Ordinal)
                || digits.StartsWith("39", StringComparison.Ordinal) || InRange(digits, 3, 300, 305)
                || digits.StartsWith("3095", StringComparison.Ordinal))
                return Dinners;
            if (InRange(digits, 4, 3528, 3589))
                return JCB;
            if (digits.StartsWith("6011", StringComparison.Ordinal) || digits.StartsWith("65", StringComparison.Ordinal)
                || InRange(digits, 3, 644, 649) || InRange(digits, 6, 622126, 622925))
                return Discover;
            // No known prefix matched, so Convert falls back to NotRecognized.
            return null;
        }

        /// <summary>
        /// Whether the first <paramref name="length"/> digits, read as a number, lie in [min, max].
        /// </summary>
        private static bool InRange(string digits, int length, int min, int max)
        {
            // A number shorter than the prefix length never matches, so a partly typed "22" is not
            // yet MasterCard.
            if (digits.Length < length)
                return false;
            var prefix = int.Parse(digits.Substring(0, length), CultureInfo.InvariantCulture);
            return prefix >= min && prefix <= max;
        }
    }
}
