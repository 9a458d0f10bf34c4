using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using PelreRio.Host;
using PelreRioApi;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelreRio.Tests.Support
{
    /// <summary>
    /// The API stand-in, started once in-process on a free loopback port; the app is pointed at it.
    /// </summary>
    public static class ApiServer
    {
        private static readonly Lazy<WebApplication> _app = new Lazy<WebApplication>(() =>
        {
            var app = PelreRioApi.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("PELRERIO_API_URL", url);
            return app;
        });

        public static string Url
        {
            get
            {
                _ = _app.Value;
                return Environment.GetEnvironmentVariable("PELRERIO_API_URL");
            }
        }

        public static Store Store => _app.Value.Services.GetRequiredService<Store>();

        public static HttpClient Http => new HttpClient { BaseAddress = new Uri(Url) };

        /// <summary>
        /// Signs a user up and confirms the e-mail through the API, as the app would.
        /// </summary>
        public static User CreateUser(string email, string password = "Secret123", string name = "Ana", string lastName = "Perez", bool approved = false)
        {
            using var http = Http;
            http.PostAsJsonAsync("/authentication/v1/signup", new { Email = email, Password = password, Name = name, LastName = lastName, PhoneNumber = "1122334455" })
                .GetAwaiter().GetResult().EnsureSuccessStatusCode();
            var user = Store.Users.Single(u => u.Email == email);
            http.PostAsJsonAsync("/authentication/v1/confirm-email", new { Email = email, EmailConfirmationToken = user.EmailToken })
                .GetAwaiter().GetResult().EnsureSuccessStatusCode();
            if (approved)
                user.OnboardingStatus = "Passed";
            return user;
        }
    }

    /// <summary>
    /// A fresh device (settings, secure storage, stand-in values) and a fresh App started by the host's platform.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private AppSession(HeadlessPlatform platform)
        {
            Platform = platform;
        }

        public HeadlessPlatform Platform { get; }

        /// <summary>
        /// Starts the app; arrange sets settings or stand-in values on the clean device before the app starts. With
        /// stateDirectory, the device then takes up the state kept there, as the host does between runs.
        /// </summary>
        public static AppSession Start(Action arrange = null, string stateDirectory = null)
        {
            _ = ApiServer.Url;
            StandIn.Reset();
            HeadlessPlatform.SavedProperties.Clear();
            // A new start is a new process: the app's static state starts over too.
            App.IsDoingOnBoarding = false;
            arrange?.Invoke();
            // App.SetLenguage falls back to this culture: each session starts in English, whatever the machine or an earlier test set.
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            return new AppSession(AndroidHead.Start(stateDirectory));
        }

        /// <summary>
        /// Starts the app past the walkthrough, login and purchase disclaimer for this user; arrange sets more.
        /// </summary>
        public static AppSession SignedIn(User user, Action arrange = null) => Start(() =>
        {
            Preferences.Set("IsFirstUse", false);
            Preferences.Set("IsLoggedIn", true);
            Preferences.Set("PurchaseDisclamerAcepted", true);
            Preferences.Set("UserId", user.Id.ToString());
            Preferences.Set("UserName", user.FullName);
            Preferences.Set("UserEmail", user.Email);
            arrange?.Invoke();
        });

        /// <summary>
        /// Runs one host command (show, tap, type, go, back, answer, browse) and returns the screen printed after it.
        /// </summary>
        public string Do(string command) => Platform.Execute(command);

        public string Location => Platform.Location;

        public object ViewModel => Platform.CurrentPage?.BindingContext;

        public void Dispose() => Platform.Dispose();
    }
}
