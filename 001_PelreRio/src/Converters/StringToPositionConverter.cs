using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// One character of a code for its box: the value is the code typed so far, the parameter the
    /// zero-based position ("4821", 2 → "2"); an empty text past its end.
    /// </summary>
    public class StringToPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string ?? value?.ToString() ?? string.Empty;
            int position;
            if (parameter is int index)
                position = index;
            else if (!int.TryParse(parameter?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out position))
                return string.Empty;

            return position >= 0 && position < text.Length ? text[position].ToString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
