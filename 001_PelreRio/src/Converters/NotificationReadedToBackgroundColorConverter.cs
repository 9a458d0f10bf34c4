using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Read flag of a notification to its row background: white once read, a light blue tint
    /// while unread.
    /// </summary>
    public class NotificationReadedToBackgroundColorConverter : IValueConverter
    {
        public static readonly Color UnreadColor = Color.FromHex("#EAF0FB");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool readed && readed ? Color.White : UnreadColor;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Color color && color == Color.White;
    }
}
