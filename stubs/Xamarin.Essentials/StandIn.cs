// Device stand-in for Xamarin.Essentials: the values the "device" answers with and the log of what the app asked it to
// do. A host or a test sets the values before the app asks; Reset() gives a new device (defaults, empty stores).
using System;
using System.Collections.Generic;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Settable answers of the stand-in device, and what the app handed to it (share, launcher, browser, clipboard,
    /// permission requests), newest last.
    /// </summary>
    public static class StandIn
    {
        static readonly object _lock = new object();
        static readonly List<string> _log = new List<string>();

        static StandIn()
        {
            SetDefaults();
        }

        public static DevicePlatform Platform { get; set; }
        public static Version OsVersion { get; set; }
        public static string AppVersion { get; set; }
        public static string AppBuild { get; set; }

        /// <summary>Status of a permission with no entry in <see cref="PermissionStatuses"/>.</summary>
        public static PermissionStatus DefaultPermissionStatus { get; set; }

        /// <summary>Status per permission class, e.g. typeof(Permissions.Camera); checks and requests both answer it.</summary>
        public static Dictionary<Type, PermissionStatus> PermissionStatuses { get; } = new Dictionary<Type, PermissionStatus>();

        /// <summary>The last known and the current location; null means the device has none.</summary>
        public static Location Location { get; set; }

        /// <summary>What reverse geocoding answers for any coordinates.</summary>
        public static List<Placemark> Placemarks { get; } = new List<Placemark>();

        /// <summary>The device's address book.</summary>
        public static List<Contact> Contacts { get; } = new List<Contact>();

        public static NetworkAccess NetworkAccess { get; set; }

        public static string AppDataDirectory { get; set; }
        public static string CacheDirectory { get; set; }

        public static object LastShare { get; set; }
        public static string LastLaunched { get; set; }
        public static string LastBrowsed { get; set; }
        public static string ClipboardText { get; set; }

        /// <summary>URI schemes no installed app opens (e.g. "mailto"): the launcher fails on them, as Android does.</summary>
        public static HashSet<string> NoAppFor { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void SetPermission<TPermission>(PermissionStatus status) where TPermission : Permissions.BasePermission
        {
            PermissionStatuses[typeof(TPermission)] = status;
        }

        /// <summary>Every device action so far, one line each ("share: ...", "launcher: ...").</summary>
        public static IReadOnlyList<string> Log
        {
            get
            {
                lock (_lock)
                {
                    return _log.ToArray();
                }
            }
        }

        /// <summary>Raised with each line added to <see cref="Log"/>.</summary>
        public static event Action<string> Logged;

        public static void Record(string line)
        {
            lock (_lock)
            {
                _log.Add(line);
            }
            Logged?.Invoke(line);
        }

        /// <summary>A new device: every value back to its default, empty stores, contacts and log.</summary>
        public static void Reset()
        {
            SetDefaults();
            Preferences.Clear();
            SecureStorage.RemoveAll();
            VersionTracking.Reset();
            Accelerometer.Stop();
            lock (_lock)
            {
                _log.Clear();
            }
        }

        static void SetDefaults()
        {
            Platform = DevicePlatform.Android;
            OsVersion = new Version(13, 0);
            AppVersion = "1.0.0";
            AppBuild = "1";
            DefaultPermissionStatus = PermissionStatus.Granted;
            PermissionStatuses.Clear();
            Location = new Location(-34.603691, -58.381811) { Timestamp = DateTimeOffset.UtcNow, Accuracy = 20 };
            Placemarks.Clear();
            Placemarks.Add(new Placemark
            {
                Location = new Location(Location),
                CountryCode = "AR",
                CountryName = "Argentina",
                AdminArea = "Ciudad Autónoma de Buenos Aires",
                SubAdminArea = "Comuna 1",
                Locality = "Buenos Aires",
                SubLocality = "San Nicolás",
                Thoroughfare = "Avenida 9 de Julio",
                SubThoroughfare = "1000",
                PostalCode = "C1043",
                FeatureName = "1000"
            });
            Contacts.Clear();
            NetworkAccess = NetworkAccess.Internet;
            var root = Path.Combine(Path.GetTempPath(), "xamarin-essentials-standin", Environment.ProcessId.ToString());
            AppDataDirectory = Path.Combine(root, "files");
            CacheDirectory = Path.Combine(root, "cache");
            LastShare = null;
            LastLaunched = null;
            LastBrowsed = null;
            ClipboardText = null;
            NoAppFor.Clear();
        }
    }
}
