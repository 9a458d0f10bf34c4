using System;
using System.Collections.Generic;
using System.Linq;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Benefits
{
    /// <summary>
    /// An approved user, optionally registered with the benefits partner (a BusinessPartnerId on the API, which the home
    /// screen stores in the settings), and the app started signed in as that user, past the purchase disclaimer.
    /// </summary>
    internal static class BenefitsApp
    {
        public static User ApprovedUser(bool partner)
        {
            var user = ApiServer.CreateUser($"benefits{Guid.NewGuid():N}@test.ar", approved: true);
            user.NationalIdentifier = (40000000 + user.Id).ToString();
            if (partner)
                user.BusinessPartnerId = 500000 + user.Id;
            return user;
        }

        public static AppSession SignedIn(User user, Action arrange = null) => AppSession.SignedIn(user, () =>
        {
            Preferences.Set("UserPhoneNumber", user.PhoneNumber);
            arrange?.Invoke();
        });

        /// <summary>Runs host commands in order; each must succeed. Returns the last screen.</summary>
        public static string Steps(this AppSession app, params string[] commands)
        {
            var screen = "";
            foreach (var command in commands)
            {
                screen = app.Do(command);
                Assert.DoesNotContain("\n! ", "\n" + screen);
            }
            return screen;
        }

        public static string PageName(this AppSession app) => app.Platform.CurrentPage?.GetType().Name;

        /// <summary>The pins the map on the screen shows, "label (address)", once the screen has settled again (they come
        /// with the answer to the map's own request).</summary>
        public static List<string> Pins(this AppSession app)
        {
            app.Do("show");
            return app.Platform.Nodes().Where(n => n.Kind == "pin").Select(n => n.Text).ToList();
        }

        public static List<PelreRioApi.Coupon> CouponsOf(User user) =>
            ApiServer.Store.Coupons.Where(c => c.UserId == user.Id).ToList();
    }
}
