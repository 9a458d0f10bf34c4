// Device stand-in for Xamarin.Essentials: MainThread on the Forms main thread, DeviceInfo/DevicePlatform, Connectivity
// and an Accelerometer that never reads.
using System;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using XForms = Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The Forms main thread: the host's platform (Device.PlatformServices) says which thread it is and queues work on
    /// it. Without a Forms platform every thread counts as the main thread.
    /// </summary>
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get
            {
                try
                {
                    return !XForms.Device.IsInvokeRequired;
                }
                catch (InvalidOperationException)
                {
                    return true;
                }
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                XForms.Device.BeginInvokeOnMainThread(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
                return Task.FromResult(func());
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    tcs.TrySetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return InvokeOnMainThreadAsync(async () =>
            {
                await funcTask().ConfigureAwait(false);
                return true;
            });
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsMainThread)
                return funcTask();
            var tcs = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    tcs.TrySetResult(await funcTask().ConfigureAwait(false));
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync()
        {
            return InvokeOnMainThreadAsync(() => SynchronizationContext.Current);
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _devicePlatform;

        public static DevicePlatform Android { get; } = new DevicePlatform(nameof(Android));

        public static DevicePlatform iOS { get; } = new DevicePlatform(nameof(iOS));

        public static DevicePlatform macOS { get; } = new DevicePlatform(nameof(macOS));

        public static DevicePlatform tvOS { get; } = new DevicePlatform(nameof(tvOS));

        public static DevicePlatform Tizen { get; } = new DevicePlatform(nameof(Tizen));

        public static DevicePlatform UWP { get; } = new DevicePlatform(nameof(UWP));

        public static DevicePlatform watchOS { get; } = new DevicePlatform(nameof(watchOS));

        public static DevicePlatform Unknown { get; } = new DevicePlatform(nameof(Unknown));

        DevicePlatform(string devicePlatform)
        {
            if (devicePlatform == null)
                throw new ArgumentNullException(nameof(devicePlatform));
            if (devicePlatform.Length == 0)
                throw new ArgumentException(nameof(devicePlatform));
            _devicePlatform = devicePlatform;
        }

        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);

        public bool Equals(DevicePlatform other) => Equals(other._devicePlatform);

        internal bool Equals(string other) => string.Equals(_devicePlatform, other, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform && Equals((DevicePlatform)obj);

        public override int GetHashCode() => _devicePlatform == null ? 0 : _devicePlatform.GetHashCode();

        public override string ToString() => _devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Model, Manufacturer and Name are fixed strings, and the version and platform come from
        /// StandIn, where Essentials reads all of them from the device.
        /// </summary>
        public static string Model => "Headless";

        public static string Manufacturer => "PelreRio host";

        public static string Name => "headless";

        public static string VersionString => StandIn.OsVersion.ToString();

        public static Version Version => StandIn.OsVersion;

        public static DevicePlatform Platform => StandIn.Platform;
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// Read from StandIn on each call; unlike Essentials there is no ConnectivityChanged event,
        /// so a change there is never announced.
        /// </summary>
        public static NetworkAccess NetworkAccess => StandIn.NetworkAccess;
    }

    public enum SensorSpeed
    {
        Default = 0,
        UI = 1,
        Game = 2,
        Fastest = 3
    }

    public readonly struct AccelerometerData : IEquatable<AccelerometerData>
    {
        public AccelerometerData(double x, double y, double z)
            : this((float)x, (float)y, (float)z)
        {
        }

        public AccelerometerData(float x, float y, float z)
        {
            Acceleration = new Vector3(x, y, z);
        }

        public Vector3 Acceleration { get; }

        public override bool Equals(object obj) => obj is AccelerometerData other && Equals(other);

        public bool Equals(AccelerometerData other) => Acceleration.Equals(other.Acceleration);

        public override int GetHashCode() => Acceleration.GetHashCode();

        public override string ToString() => $"X: {Acceleration.X}, Y: {Acceleration.Y}, Z: {Acceleration.Z}";

        public static bool operator ==(AccelerometerData left, AccelerometerData right) => left.Equals(right);

        public static bool operator !=(AccelerometerData left, AccelerometerData right) => !left.Equals(right);
    }

    public class AccelerometerChangedEventArgs : EventArgs
    {
        public AccelerometerChangedEventArgs(AccelerometerData reading)
        {
            Reading = reading;
        }

        public AccelerometerData Reading { get; }
    }

    /// <summary>
    /// Starts and stops, and reads nothing unless a host or test calls <see cref="SendReading"/> (the phone held
    /// upright is X 0, Y 1, Z 0).
    /// </summary>
    public static class Accelerometer
    {
        /// <summary>
        /// Essentials also has a ShakeDetected event, which is absent here.
        /// </summary>
        public static event EventHandler<AccelerometerChangedEventArgs> ReadingChanged;

        public static bool IsMonitoring { get; private set; }

        /// <summary>
        /// sensorSpeed is ignored and no FeatureNotSupportedException can arise, unlike Essentials
        /// on a device without an accelerometer.
        /// </summary>
        public static void Start(SensorSpeed sensorSpeed)
        {
            if (IsMonitoring)
                throw new InvalidOperationException("Accelerometer has already been started.");
            IsMonitoring = true;
        }

        public static void Stop()
        {
            IsMonitoring = false;
        }

        public static void SendReading(float x, float y, float z)
        {
            if (IsMonitoring)
                ReadingChanged?.Invoke(null, new AccelerometerChangedEventArgs(new AccelerometerData(x, y, z)));
        }
    }
}
