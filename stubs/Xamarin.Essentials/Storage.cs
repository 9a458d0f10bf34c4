// Device stand-in for Xamarin.Essentials: Preferences and SecureStorage in memory (also written to
// StandIn.StateDirectory when the host keeps the device's state), VersionTracking, AppInfo and FileSystem (a temp folder
// per process, or in StandIn.StateDirectory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Preferences and SecureStorage keep values in memory and rewrite a JSON file after each
    /// change once StandIn.KeepStateIn has run. SecureStorage writes its values there as plain
    /// text, whereas the package keeps them in the platform's secure store.
    /// </summary>
    public static class Preferences
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, Dictionary<string, object>> _stores = new Dictionary<string, Dictionary<string, object>>();

        static Dictionary<string, object> Store(string sharedName)
        {
            var name = sharedName ?? string.Empty;
            if (!_stores.TryGetValue(name, out var store))
            {
                store = new Dictionary<string, object>();
                _stores[name] = store;
            }
            return store;
        }

        static T GetValue<T>(string key, T defaultValue, string sharedName)
        {
            lock (_lock)
            {
                return Store(sharedName).TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }

        static void SetValue<T>(string key, T value, string sharedName)
        {
            lock (_lock)
            {
                // As on the device, setting null removes the key.
                if (value == null)
                    Store(sharedName).Remove(key);
                else
                    Store(sharedName)[key] = value;
            }
            Save();
        }

        internal static void Restore(string key, object value, string sharedName) => SetValue(key, value, sharedName);

        static void Save()
        {
            if (StandIn.StateDirectory == null)
                return;
            lock (_lock)
            {
                StandIn.Save("preferences.json", _stores.ToDictionary(s => s.Key, s => StandIn.ToTyped(s.Value)));
            }
        }

        public static bool ContainsKey(string key) => ContainsKey(key, null);

        public static bool ContainsKey(string key, string sharedName)
        {
            lock (_lock)
            {
                return Store(sharedName).ContainsKey(key);
            }
        }

        public static void Remove(string key) => Remove(key, null);

        public static void Remove(string key, string sharedName)
        {
            lock (_lock)
            {
                Store(sharedName).Remove(key);
            }
            Save();
        }

        public static void Clear() => Clear(null);

        public static void Clear(string sharedName)
        {
            lock (_lock)
            {
                Store(sharedName).Clear();
            }
            Save();
        }

        public static string Get(string key, string defaultValue) => GetValue(key, defaultValue, null);
        public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue, null);
        public static int Get(string key, int defaultValue) => GetValue(key, defaultValue, null);
        public static double Get(string key, double defaultValue) => GetValue(key, defaultValue, null);
        public static float Get(string key, float defaultValue) => GetValue(key, defaultValue, null);
        public static long Get(string key, long defaultValue) => GetValue(key, defaultValue, null);
        public static DateTime Get(string key, DateTime defaultValue) => GetValue(key, defaultValue, null);
        public static string Get(string key, string defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static bool Get(string key, bool defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static int Get(string key, int defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static double Get(string key, double defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static float Get(string key, float defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static long Get(string key, long defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);
        public static DateTime Get(string key, DateTime defaultValue, string sharedName) => GetValue(key, defaultValue, sharedName);

        public static void Set(string key, string value) => SetValue(key, value, null);
        public static void Set(string key, bool value) => SetValue(key, value, null);
        public static void Set(string key, int value) => SetValue(key, value, null);
        public static void Set(string key, double value) => SetValue(key, value, null);
        public static void Set(string key, float value) => SetValue(key, value, null);
        public static void Set(string key, long value) => SetValue(key, value, null);
        public static void Set(string key, DateTime value) => SetValue(key, value, null);
        public static void Set(string key, string value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, int value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, double value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, float value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, long value, string sharedName) => SetValue(key, value, sharedName);
        public static void Set(string key, DateTime value, string sharedName) => SetValue(key, value, sharedName);
    }

    public static class SecureStorage
    {
        static readonly object _lock = new object();
        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            lock (_lock)
            {
                return Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (_lock)
            {
                _values[key] = value;
                StandIn.Save("securestorage.json", _values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (_lock)
            {
                var removed = _values.Remove(key);
                StandIn.Save("securestorage.json", _values);
                return removed;
            }
        }

        public static void RemoveAll()
        {
            lock (_lock)
            {
                _values.Clear();
                StandIn.Save("securestorage.json", _values);
            }
        }
    }

    public static class AppInfo
    {
        /// <summary>
        /// These are fixed strings here, whereas the package reads them from the installed app.
        /// </summary>
        public static string PackageName => "com.pelrerio.app";

        public static string Name => "PelreRio";

        public static string VersionString => StandIn.AppVersion;

        public static Version Version => Version.TryParse(StandIn.AppVersion, out var version) ? version : new Version(1, 0);

        public static string BuildString => StandIn.AppBuild;

        /// <summary>
        /// This only logs, whereas the package opens the app's system settings page.
        /// </summary>
        public static void ShowSettingsUI() => StandIn.Record("app settings: opened");
    }

    public static class VersionTracking
    {
        static bool _tracked;

        /// <summary>
        /// Unlike the package, nothing is kept between runs. The first call after start-up or
        /// StandIn.Reset marks a first launch ever, later calls change nothing, and the
        /// current-version flag mirrors it.
        /// </summary>
        public static void Track()
        {
            if (_tracked)
                return;
            _tracked = true;
            IsFirstLaunchEver = true;
        }

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion => IsFirstLaunchEver;

        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;

        internal static void Reset()
        {
            _tracked = false;
            IsFirstLaunchEver = false;
        }
    }

    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(StandIn.AppDataDirectory).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(StandIn.CacheDirectory).FullName;
    }
}
