using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using PelreRio.Enums;
using PelreRio.Handlers;
using PelreRio.Interactions;
using PelreRio.Models;
using PelreRio.Models.Firebase;
using PelreRio.Services;
using PelreRio.Services.FireBase;
using PelreRio.Services.Logger;
using Plugin.FacebookClient;
using Plugin.Fingerprint;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.Host
{
    /// <summary>
    /// What the Android head does besides the platform: registers its DependencyService services (plain stand-ins here)
    /// and loads the app. Sign-in users come from the environment (JSON): PELRERIO_GOOGLE_USER (a GoogleUser),
    /// PELRERIO_FACEBOOK_USER (Facebook's user data), PELRERIO_APPLE_USER (an AppleAccount); without one that sign-in is
    /// cancelled. PELRERIO_REMOTE_CONFIG (a RemoteConfig) and PELRERIO_DOLLAR_REAL_RATE set the remote config.
    /// PELRERIO_CONTACTS (a list of Xamarin.Essentials Contacts) fills the device's address book.
    /// PELRERIO_PERMISSIONS ({"LocationWhenInUse":"Denied"}) sets the user's answers to permission requests;
    /// PELRERIO_NO_APP_FOR (["mailto"]) lists the URI schemes no installed app opens.
    /// PELRERIO_FINGERPRINT ({"Sensor":"Fingerprint","NextResult":"Failed"}) sets the fingerprint sensor and its scans'
    /// result; PELRERIO_PLACE (a Xamarin.Essentials Placemark with its Location) sets where the device is and its address.
    /// </summary>
    public static class AndroidHead
    {
        /// <summary>Registers the head's services, starts the platform and the app, and settles on the first screen. With
        /// <paramref name="stateDirectory"/>, the device keeps its state there between runs.</summary>
        public static HeadlessPlatform Start(string stateDirectory = null)
        {
            if (stateDirectory != null)
                StandIn.KeepStateIn(stateDirectory);
            var platform = HeadlessPlatform.Start(() =>
            {
                RegisterServices();
                return new App();
            });
            platform.StatusLines = StatusLines;
            return platform;
        }

        public static void RegisterServices()
        {
            DependencyService.RegisterSingleton<IImageHandler>(new ImageHandler());
            DependencyService.RegisterSingleton<IAppSettingsHandler>(new AppSettingsHandler());
            DependencyService.RegisterSingleton<ICloseApplication>(new ApplicationCloser());
            DependencyService.RegisterSingleton<IAppleSignInService>(new AppleSignInService { User = FromEnvironment<AppleAccount>("PELRERIO_APPLE_USER") });
            DependencyService.RegisterSingleton<IFirebaseAnalyticsService>(new FirebaseAnalytics());
            DependencyService.RegisterSingleton<IFirebaseCrashlyticsService>(new FirebaseCrashlytics());
            DependencyService.RegisterSingleton<IFirebaseRemoteConfigServices>(new FirebaseRemoteConfig());
            GoogleClientManager.StandInUser = FromEnvironment<GoogleUser>("PELRERIO_GOOGLE_USER");
            FacebookClientManager.StandInUser = Environment.GetEnvironmentVariable("PELRERIO_FACEBOOK_USER");
            StandIn.Contacts.AddRange(FromEnvironment<List<Xamarin.Essentials.Contact>>("PELRERIO_CONTACTS") ?? new List<Xamarin.Essentials.Contact>());
            foreach (var permission in FromEnvironment<Dictionary<string, PermissionStatus>>("PELRERIO_PERMISSIONS") ?? new Dictionary<string, PermissionStatus>())
                StandIn.PermissionStatuses[typeof(Permissions).GetNestedType(permission.Key) ?? throw new ArgumentException("no permission " + permission.Key)] = permission.Value;
            StandIn.NoAppFor.UnionWith(FromEnvironment<List<string>>("PELRERIO_NO_APP_FOR") ?? new List<string>());
            CrossFingerprint.Current = FromEnvironment<FingerprintStandIn>("PELRERIO_FINGERPRINT") ?? CrossFingerprint.Current;
            if (FromEnvironment<Placemark>("PELRERIO_PLACE") is Placemark place)
            {
                StandIn.Location = place.Location;
                StandIn.Placemarks.Clear();
                StandIn.Placemarks.Add(place);
            }
            UserDialogs.ToastShown -= OnToast;
            UserDialogs.ToastShown += OnToast;
        }

        static void OnToast(object sender, string text) => StandIn.Record("toast: " + text);

        static IEnumerable<string> StatusLines()
        {
            if (UserDialogs.Instance is UserDialogs dialogs && dialogs.IsLoading)
                yield return "loading: " + dialogs.LoadingTitle;
        }

        static T FromEnvironment<T>(string name) where T : class
        {
            var json = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>The camera stand-in's pictures are upright: the bytes are returned as they are.</summary>
        public sealed class ImageHandler : IImageHandler
        {
            public byte[] FixOrientation(byte[] image, int rotation) => image;
        }

        public sealed class AppSettingsHandler : IAppSettingsHandler
        {
            public void OpenAppSettings() => StandIn.Record("app settings: opened");
        }

        public sealed class ApplicationCloser : ICloseApplication
        {
            public void CloseApplication() => StandIn.Record("app: closed");
        }

        /// <summary>Apple sign-in: available and signing in as <see cref="User"/> when one is set, else cancelled.</summary>
        public sealed class AppleSignInService : IAppleSignInService
        {
            public AppleAccount User { get; set; }

            public bool IsAvailable => User != null;

            public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId) =>
                Task.FromResult(User != null && User.UserId == userId ? AppleSignInCredentialState.Authorized : AppleSignInCredentialState.NotFound);

            public Task<AppleAccount> SignInAsync() => Task.FromResult(User);
        }

        /// <summary>Keeps the events; nothing is sent.</summary>
        public sealed class FirebaseAnalytics : IFirebaseAnalyticsService
        {
            public List<string> Events { get; } = new List<string>();

            public void LogEvent(string eventId) => Events.Add(eventId);

            public void LogEvent(string eventId, string paramName, string value) => Events.Add($"{eventId} {paramName}={value}");

            public void LogEvent(string eventId, IDictionary<string, string> parameters) =>
                Events.Add(eventId + " " + JsonConvert.SerializeObject(parameters));

            public void TrackScreen(string screenName, string screenClass) => Events.Add($"screen {screenName} ({screenClass})");

            public void SetUserId(string userId) => Events.Add("user " + userId);
        }

        /// <summary>Reported exceptions show on the screen as device lines; nothing is sent.</summary>
        public sealed class FirebaseCrashlytics : IFirebaseCrashlyticsService
        {
            public void SetUserId(string userId)
            {
            }

            public void LogEvent(string message)
            {
            }

            public void LogException(Exception ex) => StandIn.Record($"crashlytics: {ex.GetType().Name}: {ex.Message}");
        }

        /// <summary>
        /// Remote config: PELRERIO_REMOTE_CONFIG if set, else the installed version as the requested one (no update
        /// prompt). Completed tasks, since the app waits on them with .Result on the main thread.
        /// </summary>
        public sealed class FirebaseRemoteConfig : IFirebaseRemoteConfigServices
        {
            public Task<RemoteConfig> GetAsync() => Task.FromResult(
                FromEnvironment<RemoteConfig>("PELRERIO_REMOTE_CONFIG")
                ?? new RemoteConfig { RequestedVersion = VersionTracking.CurrentVersion, ForceUpdate = false, ShowNewVersion = false });

            public Task<double> GetDollarsRealesExchangeRateAsync() => Task.FromResult(
                double.TryParse(Environment.GetEnvironmentVariable("PELRERIO_DOLLAR_REAL_RATE"), NumberStyles.Float, CultureInfo.InvariantCulture, out var rate) ? rate : 5.0);
        }
    }
}
