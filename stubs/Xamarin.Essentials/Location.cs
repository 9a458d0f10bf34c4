// Device stand-in for Xamarin.Essentials: Geolocation and Geocoding answer from StandIn.Location and
// StandIn.Placemarks; Location and Placemark are plain data as in the package.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Geolocation and Geocoding here never ask a sensor, a geocoder or the permission system. Both
    /// return copies of what StandIn holds, so editing a result leaves the device's values
    /// unchanged. Unlike the package's Location, this one has no speed, course or mock-provider
    /// flag.
    /// </summary>
    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
            Timeout = TimeSpan.Zero;
            DesiredAccuracy = GeolocationAccuracy.Default;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
            Timeout = TimeSpan.Zero;
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Timeout = timeout;
            DesiredAccuracy = accuracy;
        }

        public TimeSpan Timeout { get; set; }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public override string ToString() => $"{nameof(DesiredAccuracy)}: {DesiredAccuracy}, {nameof(Timeout)}: {Timeout}";
    }

    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public Location(double latitude, double longitude, double altitude)
            : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public Location(Location point)
        {
            if (point == null)
                throw new ArgumentNullException(nameof(point));
            Latitude = point.Latitude;
            Longitude = point.Longitude;
            Timestamp = point.Timestamp;
            Altitude = point.Altitude;
            Accuracy = point.Accuracy;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }

        public override string ToString() => $"{nameof(Latitude)}: {Latitude}, {nameof(Longitude)}: {Longitude}";
    }

    public static class Geolocation
    {
        static Task<Location> Current() => Task.FromResult(StandIn.Location == null ? null : new Location(StandIn.Location));

        public static Task<Location> GetLastKnownLocationAsync() => Current();

        public static Task<Location> GetLocationAsync() => Current();

        /// <summary>
        /// The request's accuracy, its timeout and any cancellation token are ignored. The package
        /// uses them and checks the location permission first, failing when it is refused.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Current();

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Current();
    }

    public class Placemark
    {
        public Placemark()
        {
        }

        public Placemark(Placemark placemark)
        {
            if (placemark == null)
                throw new ArgumentNullException(nameof(placemark));
            Location = placemark.Location == null ? null : new Location(placemark.Location);
            CountryCode = placemark.CountryCode;
            CountryName = placemark.CountryName;
            FeatureName = placemark.FeatureName;
            PostalCode = placemark.PostalCode;
            Locality = placemark.Locality;
            SubLocality = placemark.SubLocality;
            Thoroughfare = placemark.Thoroughfare;
            SubThoroughfare = placemark.SubThoroughfare;
            SubAdminArea = placemark.SubAdminArea;
            AdminArea = placemark.AdminArea;
        }

        public Location Location { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string FeatureName { get; set; }

        public string PostalCode { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }

        public string SubAdminArea { get; set; }

        public override string ToString() => $"{Thoroughfare} {SubThoroughfare}, {Locality}, {AdminArea}, {CountryName}";
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));
            return GetPlacemarksAsync(location.Latitude, location.Longitude);
        }

        /// <summary>
        /// The coordinates are ignored, so every point gets the same StandIn list.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult<IEnumerable<Placemark>>(StandIn.Placemarks.Select(p => new Placemark(p)).ToList());
    }
}
