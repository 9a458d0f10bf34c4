// Stand-in for Xamarin.CommunityToolkit's converters the app uses: bool inversion and the null-or-empty
// tests (a string is empty when it has no characters; any other value is empty only when null).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        private static object Invert(object value) =>
            value is bool flag
                ? !flag
                : throw new ArgumentException("Value is not a bool.", nameof(value));
    }

    public class IsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            IsNotNullOrEmptyConverter.IsNullOrEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !IsNullOrEmpty(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        internal static bool IsNullOrEmpty(object value) =>
            value == null || (value is string text && text.Length == 0);
    }
}
