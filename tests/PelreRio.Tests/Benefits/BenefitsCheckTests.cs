/*
 * Signs in approved users with BenefitsApp and arranges the device through StandIn before the
 * start. It then taps through the benefits and help screens and checks the messages, the page left
 * on and what the API store holds. Each test makes a fresh user, so the coupon check sees only
 * that user's coupons.
 */
using System.Linq;
using PelreRio.Languages;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Benefits
{
    /// <summary>
    /// The checks the benefits jobs rest on: the partner gate, the location permission and position, the mail fallback.
    /// </summary>
    public class BenefitsCheckTests
    {
        [Fact]
        public void WithoutALinkedPartnerNoCouponIsActivatedAndTheAppSaysSo()
        {
            var user = BenefitsApp.ApprovedUser(partner: false);
            using var app = BenefitsApp.SignedIn(user);

            // Category, product, then the request button. With no BusinessPartnerId the request is
            // refused with a message instead of a coupon.
            var screen = app.Steps("tap " + AppResources.BenefitsProgram, "tap Gastronom", "tap Parrilla El Fogón", "tap " + AppResources.LabelRequestBenefit);

            Assert.Contains(AppResources.TextNoCardAsosiateForBenefits, screen);
            // OK dismisses the message and two backs return to the category page, which for a
            // non-partner shows no link to active benefits.
            Assert.DoesNotContain("Tus beneficios activos", app.Steps("answer OK", "back", "back"));
            Assert.Equal("BenefitsCategoryPage", app.PageName());
            Assert.Empty(BenefitsApp.CouponsOf(user));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithTheLocationPermissionDeniedTheMapStaysClosed(bool fromAProduct)
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false),
                () => StandIn.SetPermission<Permissions.LocationWhenInUse>(PermissionStatus.Denied));
            app.Steps("tap " + AppResources.BenefitsProgram, "tap Gastronom");
            // The product page opens the map from its Sucursales button and the category page from
            // its map button; both paths are expected to stop at the permission alert.
            if (fromAProduct)
                app.Steps("tap Parrilla El Fogón");
            var page = app.PageName();

            var screen = app.Steps(fromAProduct ? "tap Sucursales" : "tap " + AppResources.BenefitsMap);

            Assert.Contains("alert \"\": Permission denied", screen);
            // The denial leaves the user on the page they tapped from.
            Assert.Equal(page, app.PageName());
        }

        [Fact]
        public void TheMapAsksForTheBenefitsNearTheDevice()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false),
                () => StandIn.Location = new Location(-31.4201, -64.1888));

            app.Steps("tap " + AppResources.BenefitsProgram, "tap Gastronom", "tap " + AppResources.BenefitsMap);

            Assert.Equal("ExploreMapPage", app.PageName());
            // The map's own request for benefits near that position comes back with none.
            Assert.Empty(app.Pins());
        }

        [Fact]
        public void WithoutAMailAppTheAddressIsCopiedAndTheAppSaysSo()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false), () => StandIn.NoAppFor.Add("mailto"));

            var screen = app.Steps("tap " + AppResources.Help, "tap contactButton", "tap soporte@payments.example");

            Assert.Contains(AppResources.CantOpenEmailApp, screen);
            // With no app for mailto links, the address goes to the clipboard and nothing is
            // launched.
            Assert.Equal("soporte@payments.example", StandIn.ClipboardText);
            Assert.Null(StandIn.LastLaunched);
        }

        [Fact]
        public void WithNoCouponsTheListSaysSo()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: true));

            Assert.Contains(AppResources.NoActiveCoupons, app.Steps("tap " + AppResources.BenefitsProgram, "tap Tus beneficios activos"));
        }
    }
}
