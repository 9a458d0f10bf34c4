using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Date to a relative text: "just now", "5 minutes ago", "2 hours ago", "yesterday",
    /// "3 days ago", then the date itself (dd/MM/yyyy) from a week back on or in the future.
    /// </summary>
    public class DateTimeHumanizerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date;
            switch (value)
            {
                case DateTime dateTime:
                    date = dateTime.Kind == DateTimeKind.Utc ? dateTime.ToLocalTime() : dateTime;
                    break;
                case DateTimeOffset dateTimeOffset:
                    date = dateTimeOffset.LocalDateTime;
                    break;
                case string text when DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed):
                    date = parsed.LocalDateTime;
                    break;
                default:
                    return value?.ToString() ?? string.Empty;
            }

            return Humanize(date, DateTime.Now, culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        public static string Humanize(DateTime date, DateTime now, CultureInfo culture)
        {
            var elapsed = now - date;
            // A little in the future is taken as clock skew between the phone and the server.
            if (elapsed < TimeSpan.FromMinutes(1) && elapsed > TimeSpan.FromMinutes(-5))
                return "just now";
            if (elapsed < TimeSpan.Zero)
                return date.ToString("dd/MM/yyyy", culture);
            if (elapsed < TimeSpan.FromHours(1))
                return Plural((int)elapsed.TotalMinutes, "minute");
            if (date.Date == now.Date)
                return Plural((int)elapsed.TotalHours, "hour");
            if (date.Date == now.Date.AddDays(-1))
                return "yesterday";
            var days = (now.Date - date.Date).Days;
            if (days < 7)
                return Plural(days, "day");
            return date.ToString("dd/MM/yyyy", culture);
        }

        private static string Plural(int count, string unit)
            => count == 1 ? $"1 {unit} ago" : $"{count} {unit}s ago";
    }
}
