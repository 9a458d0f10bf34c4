using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Biometric sensor type (Plugin.Fingerprint's AuthenticationType) to the picture the user taps:
    /// a face for Face, a fingerprint for anything else. Read by name so the converter does not
    /// depend on the plugin.
    /// </summary>
    public class AuthenticationTypeToImageConverter : IValueConverter
    {
        public string FaceImage { get; set; } = "ic_face_id";

        public string FingerprintImage { get; set; } = "ic_fingerprint";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isFace = string.Equals(value?.ToString(), "Face", StringComparison.OrdinalIgnoreCase);
            return ImageSource.FromFile(isFace ? FaceImage : FingerprintImage);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
