using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Benefits
{
    /// <summary>
    /// The benefits jobs (benefits, map, coupons, profile, help, terms, invite) through the app started by the host's platform
    /// against the API stand-in.
    /// </summary>
    public class BenefitsJobTests
    {
        [Fact]
        public void BrowseBenefitsToAProductAndFindThemOnTheMap()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false));

            app.Steps("tap " + AppResources.BenefitsProgram, "tap Gastronomía");
            Assert.Equal("BenefitCategoryDetailPage", app.PageName());
            app.Steps("tap " + AppResources.BenefitsMap);
            Assert.Equal("ExploreMapPage", app.PageName());
            // Each pin reads "label (address)". Splitting at " (" keeps the label, Distinct folds
            // a business with several branches into one entry, and OrderBy makes the map's order
            // irrelevant.
            Assert.Equal(new[] { "Café del Puerto", "Parrilla El Fogón", "Trattoria Nonna" }, app.Pins().Select(p => p.Split(" (")[0]).Distinct().OrderBy(p => p));

            app.Steps("back", "tap " + AppResources.SeeMore, "tap Parrilla El Fogón");
            Assert.Equal("BenefitProductPage", app.PageName());
            app.Steps("tap Sucursales");
            // Here the full pin text and its order are compared, so the product's map must show
            // exactly these two branches in this order.
            Assert.Equal(new[] { "Parrilla El Fogón (Av. Corrientes 1200, CABA)", "Parrilla El Fogón (Av. del Libertador 14000, Martínez)" }, app.Pins());
        }

        [Fact]
        public void ActivateACouponWithALinkedPartner()
        {
            // partner: true gives the user a BusinessPartnerId on the API, the link this job
            // needs.
            var user = BenefitsApp.ApprovedUser(partner: true);
            using var app = BenefitsApp.SignedIn(user);

            app.Steps("tap " + AppResources.BenefitsProgram, "tap Gastronom", "tap Parrilla El Fogón", "tap " + AppResources.LabelRequestBenefit);

            // Requesting the benefit must leave exactly one coupon for this user in the API store.
            // Its SuccessCode is the text the coupon page shows and the one tapped below.
            var coupon = Assert.Single(BenefitsApp.CouponsOf(user));
            Assert.Equal(101, coupon.ProductId);
            Assert.Equal("CouponPage", app.PageName());
            app.Steps("tap " + coupon.SuccessCode);
            // Tapping the code copies it, so the device clipboard must hold exactly that code.
            Assert.Equal(coupon.SuccessCode, StandIn.ClipboardText);
        }

        [Fact]
        public async Task SeeMyActiveCoupons()
        {
            var user = BenefitsApp.ApprovedUser(partner: true);
            // The coupon is created straight through the API before the app starts, so the list
            // can only show it if the app loads it from the API.
            using (var http = ApiServer.Http)
                (await http.PostAsJsonAsync("/operations/v1/api/Assista/v2/benefit", new { productId = "104", quantity = 1, mail = user.Email })).EnsureSuccessStatusCode();
            var code = Assert.Single(BenefitsApp.CouponsOf(user)).SuccessCode;
            using var app = BenefitsApp.SignedIn(user);

            var list = app.Steps("tap " + AppResources.BenefitsProgram, "tap Tus beneficios activos");
            Assert.Equal("CouponListPage", app.PageName());
            Assert.Contains("Cine Lumière", list);
            Assert.Contains(code, app.Steps("tap Cine Lumière"));
            Assert.Equal("CouponPage", app.PageName());
        }

        [Fact]
        public void TheProfileShowsTheSettingsAndKeepsTheLocalEdits()
        {
            var user = BenefitsApp.ApprovedUser(partner: false);
            using var app = BenefitsApp.SignedIn(user);

            var screen = app.Steps("tap " + AppResources.Profile, "tap " + AppResources.PersonalInformation);
            Assert.Contains($"[entry] \"{user.Email}\"", screen);
            Assert.Contains($"[entry phoneNumber] \"{user.PhoneNumber}\"", screen);
            // Before editPhoneNumber is tapped, the entry refuses input and the host's reply says
            // it is disabled.
            Assert.Contains("is disabled", app.Do("type phoneNumber 1199998888"));

            app.Steps("tap editPhoneNumber", "type phoneNumber 1199998888", "enter phoneNumber",
                "tap editAddress", "type address Av. Corrientes 1234", "enter address");
            // The edits are checked in Preferences only, the local store the test name refers to.
            Assert.Equal("1199998888", Preferences.Get("UserPhoneNumber", ""));
            Assert.Equal("Av. Corrientes 1234", Preferences.Get("UserAddress", ""));
        }

        [Fact]
        public void HelpShowsTheFaqAndOpensThePhoneAndTheMail()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false));

            Assert.Contains("[webview] https://www.payments.example/preguntas-frecuentes/", app.Steps("tap " + AppResources.Help));
            app.Steps("tap contactButton", "tap 0800-555-0100");
            // The dashed number on screen becomes a tel: URI with the +54 prefix and no dashes.
            Assert.Equal("tel:+5408005550100", StandIn.LastLaunched);
            app.Steps("tap soporte@payments.example");
            Assert.StartsWith("mailto:soporte@payments.example?subject=", StandIn.LastLaunched);
        }

        [Fact]
        public void ReadTheTermsAndConditions()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false));

            var screen = app.Steps("tap " + AppResources.TermsAndConditions);
            Assert.Equal("TermsAndConditionsPage", app.PageName());
            Assert.Contains("[webview] https://wallet.example/terminos-y-condiciones/", screen);
        }

        [Fact]
        public void InviteAFriendFromTheFlyout()
        {
            using var app = BenefitsApp.SignedIn(BenefitsApp.ApprovedUser(partner: false));

            app.Steps("tap " + AppResources.InviteAFriend);
            var share = Assert.IsType<ShareTextRequest>(StandIn.LastShare);
            Assert.Equal(AppResources.DownloadThePelreRioApp, share.Title);
            Assert.Equal(AppResources.Invitation_Description, share.Text);
        }
    }
}
