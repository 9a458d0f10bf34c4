using System;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xamarin.Essentials;

namespace PelreRio.Tests.Routes
{
    /// <summary>
    /// An approved user with a card and dollars, and the app started signed in as that user, past the purchase
    /// disclaimer, on home.
    /// </summary>
    internal static class RouteApp
    {
        public static User UserWithCard(decimal usd = 500m)
        {
            var user = ApiServer.CreateUser($"route{Guid.NewGuid():N}@test.ar", approved: true);
            user.NationalIdentifier = (31000000 + user.Id).ToString();
            user.Usd = usd;
            Card.CardApp.WithVirtualCard(user);
            return user;
        }

        /// <summary>The Macro gateway approves the user's next card payment (the stand-in's test-only call).</summary>
        public static void ApproveNextMacroPayment(User user)
        {
            using var http = ApiServer.Http;
            http.PostAsync($"/test/macro/{user.Id}/approve-next", null).GetAwaiter().GetResult().EnsureSuccessStatusCode();
        }

        public static AppSession SignedIn(User user) => AppSession.SignedIn(user, () =>
        {
            Preferences.Set("UserIdNumber", user.NationalIdentifier);
            Preferences.Set("OnBoardingStatus", user.OnboardingStatus);
            Preferences.Set("NewCardId", user.CardId.ToString());
        });
    }
}
