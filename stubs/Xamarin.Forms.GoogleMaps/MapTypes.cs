// Stand-in for Xamarin.Forms.GoogleMaps' value types: Pin, Position, Distance, MapSpan, the pin icon
// (BitmapDescriptor) and the camera position that XAML gives as "latitude, longitude[, zoom]".
using System;
using System.Globalization;
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        /// <summary>
        /// Values are kept as given here; the library's Position clamps latitude to ±90 and
        /// longitude to ±180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0}, {1}", Latitude, Longitude);
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string id, Stream stream)
        {
            Id = id;
            Stream = stream;
        }

        public string Id { get; }

        public Stream Stream { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromStream(Stream stream, string id = null) => new BitmapDescriptor(id, stream);
    }

    public class Pin
    {
        public string Label { get; set; }

        public string Address { get; set; }

        public Position Position { get; set; }

        public BitmapDescriptor Icon { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>
    /// Where the camera looks: a position and, when given, a zoom level.
    /// </summary>
    [TypeConverter(typeof(CameraUpdateConverter))]
    public sealed class CameraUpdate
    {
        public CameraUpdate(Position position, double? zoom = null)
        {
            Position = position;
            Zoom = zoom;
        }

        public Position Position { get; }

        public double? Zoom { get; }
    }

    /// <summary>
    /// Reads "latitude, longitude" or "latitude, longitude, zoom" (invariant culture).
    /// </summary>
    public sealed class CameraUpdateConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var parts = (value ?? string.Empty).Split(',');
            if (parts.Length == 2 || parts.Length == 3)
            {
                var numbers = new double[parts.Length];
                var ok = true;
                for (var i = 0; i < parts.Length; i++)
                {
                    ok &= double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
                }
                if (ok)
                {
                    return new CameraUpdate(new Position(numbers[0], numbers[1]), parts.Length == 3 ? numbers[2] : (double?)null);
                }
            }
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(CameraUpdate)}.");
        }
    }
}
