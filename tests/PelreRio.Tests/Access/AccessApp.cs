using System;
using System.Linq;
using System.Net.Http.Json;
using PelreRio.Host;
using PelreRio.SecureRepository;
using PelreRio.Settings;
using PelreRio.Tests.Support;
using PelreRioApi;
using Plugin.Fingerprint;
using Plugin.GoogleClient;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.Tests.Access
{
    /// <summary>
    /// Starts the app for the access jobs on a clean device: walkthrough seen and purchase disclaimer accepted (unless
    /// asked otherwise), no fingerprint sensor and no Google user unless the arrange step sets them.
    /// </summary>
    internal static class AccessApp
    {
        public static string NewEmail() => "acc" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";

        public static AppSession Start(Action<AppSettings> arrange = null, bool firstUse = false)
        {
            ResetPlugins();
            return AppSession.Start(() => Arrange(arrange, firstUse));
        }

        /// <summary>A confirmed user of the API stand-in, already signed in on the device.</summary>
        public static AppSession StartLoggedIn(User user, Action<AppSettings> arrange = null) => Start(settings =>
        {
            settings.IsLoggedIn = true;
            settings.UserId = user.Id.ToString();
            settings.UserEmail = user.Email;
            arrange?.Invoke(settings);
        });

        /// <summary>The same device and app as <see cref="Start"/>, on a platform reporting iOS.</summary>
        public static HeadlessPlatform StartIos(Action<AppSettings> arrange = null, bool firstUse = false)
        {
            _ = ApiServer.Url;
            ResetPlugins();
            StandIn.Reset();
            HeadlessPlatform.SavedProperties.Clear();
            StandIn.Platform = DevicePlatform.iOS;
            Arrange(arrange, firstUse);
            return HeadlessPlatform.Start(() =>
            {
                AndroidHead.RegisterServices();
                return new App();
            }, Device.iOS);
        }

        public static void ResetPlugins()
        {
            CrossFingerprint.Current = new FingerprintStandIn();
            GoogleClientManager.StandInUser = null;
        }

        public static string LogIn(AppSession app, string email, string password)
        {
            app.Do($"type \"Your email\" {email}");
            app.Do("type passwordEntry " + password);
            return app.Do("tap loginButton");
        }

        public static User SignUpPending(string email)
        {
            using var http = ApiServer.Http;
            http.PostAsJsonAsync("/authentication/v1/signup", new { Email = email, Password = "Secret123", Name = "Eva", LastName = "Diaz" })
                .GetAwaiter().GetResult().EnsureSuccessStatusCode();
            return ApiServer.Store.Users.Single(u => u.Email == email);
        }

        /// <summary>Starts signed in with the PIN 1357 set, and unlocks on the PIN screen.</summary>
        public static AppSession StartUnlocked(User user)
        {
            var app = StartLoggedIn(user, settings => StartLockedWith(settings, "1357"));
            foreach (var digit in "1357")
                app.Do("tap " + digit);
            return app;
        }

        /// <summary>Arranges a PIN set on the device.</summary>
        public static void StartLockedWith(AppSettings settings, string pin)
        {
            settings.IsPinSet = true;
            new SecureStorageRepository().SetPinCode(pin).Wait();
        }

        public static string StoredPin => new SecureStorageRepository().GetPinCode().Result;

        private static void Arrange(Action<AppSettings> arrange, bool firstUse)
        {
            var settings = new AppSettings { IsFirstUse = firstUse, PurchaseDisclamerAcepted = true };
            arrange?.Invoke(settings);
        }
    }
}
