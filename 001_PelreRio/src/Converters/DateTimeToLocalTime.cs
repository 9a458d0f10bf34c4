using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Server date (a DateTime or an ISO text, UTC when it names no offset) to the phone's local
    /// DateTime, so the binding's StringFormat can lay it out.
    /// </summary>
    public class DateTimeToLocalTime : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case DateTime dateTime:
                    return dateTime.Kind == DateTimeKind.Local
                        ? dateTime
                        : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime();
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.LocalDateTime;
                case string text when DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed):
                    return parsed.LocalDateTime;
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime dateTime ? dateTime.ToUniversalTime() : value;
    }
}
