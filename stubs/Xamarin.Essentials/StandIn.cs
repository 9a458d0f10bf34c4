// Device stand-in for Xamarin.Essentials: the values the "device" answers with and the log of what the app asked it to
// do. A host or a test sets the values before the app asks; Reset() gives a new device (defaults, empty stores).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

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

        /// <summary>The folder the device keeps its stores in between runs (the host sets it); null keeps them in memory.</summary>
        public static string StateDirectory { get; private set; }

        /// <summary>
        /// Keeps Preferences and SecureStorage in <paramref name="directory"/>, starting from what an earlier run left
        /// there, and puts the app's data and cache folders in it.
        /// </summary>
        public static void KeepStateIn(string directory)
        {
            var kept = Directory.CreateDirectory(directory).FullName;
            AppDataDirectory = Path.Combine(kept, "files");
            CacheDirectory = Path.Combine(kept, "cache");
            foreach (var store in Load<Dictionary<string, Dictionary<string, string[]>>>(kept, "preferences.json"))
                foreach (var pair in FromTyped(store.Value))
                    Preferences.Restore(pair.Key, pair.Value, store.Key);
            foreach (var pair in Load<Dictionary<string, string>>(kept, "securestorage.json"))
                SecureStorage.SetAsync(pair.Key, pair.Value);
            // Set once the stores are restored, so restoring them does not write their files again, a value at a time.
            StateDirectory = kept;
        }

        /// <summary>Writes a kept store again after a change (nothing when the state is kept in memory).</summary>
        internal static void Save(string file, object values)
        {
            if (StateDirectory != null)
                File.WriteAllText(Path.Combine(StateDirectory, file), JsonSerializer.Serialize(values));
        }

        static T Load<T>(string directory, string file) where T : new()
        {
            var path = Path.Combine(directory, file);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();
        }

        /// <summary>Values as kept in a file: key → [type, invariant text] (a DateTime as its binary form).</summary>
        public static Dictionary<string, string[]> ToTyped(IDictionary<string, object> values) => values.ToDictionary(p => p.Key,
            p => new[] { p.Value.GetType().FullName, Convert.ToString(p.Value is DateTime date ? date.ToBinary() : p.Value, CultureInfo.InvariantCulture) });

        public static Dictionary<string, object> FromTyped(Dictionary<string, string[]> values) => values.ToDictionary(p => p.Key,
            p => p.Value[0] == typeof(DateTime).FullName ? DateTime.FromBinary(long.Parse(p.Value[1], CultureInfo.InvariantCulture))
                : Convert.ChangeType(p.Value[1], Type.GetType(p.Value[0]), CultureInfo.InvariantCulture));

        /// <summary>A new device: every value back to its default, empty stores kept in memory, contacts and log.</summary>
        public static void Reset()
        {
            StateDirectory = null;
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
