/*
 * Starts the app from chosen stored settings, or from device state kept on disk, and checks which
 * page comes first, then walks the first-run cards. Each test builds its own user and session
 * through AccessApp or AppSession and disposes the session when done. Dispose resets the plugins
 * so no platform setup leaks into the next test. The two-start test shares one state directory
 * between sessions, so the second start sees only what the first one stored.
 */
using PelreRio.Settings;
using PelreRio.Tests.Support;
using PelreRio.Views;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Access
{
    /// <summary>The first screen chosen by AppShell.InitializeAsync, and the first-run walkthrough.</summary>
    public class StartTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so the plugin
        /// reset runs after every test of this class.
        /// </summary>
        public void Dispose() => AccessApp.ResetPlugins();

        /// <summary>
        /// Reading the rows: first use wins over everything. A login with a PIN or a saved
        /// fingerprint goes to the PIN lock, and a login with neither goes home. An Apple login
        /// goes home without IsLoggedIn, and a set PIN without a login still goes to the login
        /// page.
        /// </summary>
        [Theory]
        [InlineData(true, true, true, false, false, typeof(WalkthroughPage))]
        [InlineData(false, true, true, false, false, typeof(PinBlockPage))]
        [InlineData(false, true, false, true, false, typeof(PinBlockPage))]
        [InlineData(false, true, false, false, false, typeof(HomePage))]
        [InlineData(false, false, false, false, true, typeof(HomePage))]
        [InlineData(false, false, true, false, false, typeof(LoginPage))]
        public void TheFirstScreenFollowsTheStoredSettings(bool firstUse, bool loggedIn, bool pinSet, bool fingerprintSaved, bool apple, System.Type firstPage)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.Start(settings =>
            {
                settings.UserId = user.Id.ToString();
                settings.IsLoggedIn = loggedIn;
                settings.IsPinSet = pinSet;
                settings.FingerprintSaved = fingerprintSaved;
                settings.IsLoggedInWithApple = apple;
            }, firstUse);

            Assert.IsType(firstPage, app.Platform.CurrentPage);
        }

        [Fact]
        public void ASecondStartOfTheKeptDeviceAsksForThePinAndTheRightOneOpensHome()
        {
            var email = AccessApp.NewEmail();
            ApiServer.CreateUser(email);
            // A fresh temp directory per run, so the first session's stored login and PIN are the
            // only state the second start can find.
            var device = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelrerio-device-" + System.Guid.NewGuid().ToString("N"));
            using (var first = AppSession.Start(() => new AppSettings { IsFirstUse = false, PurchaseDisclamerAcepted = true }, device))
            {
                AccessApp.LogIn(first, email, "Secret123");
                first.Do("type \"Enter pin\" 2580");
                first.Do("type \"Confirm pin\" 2580");
                first.Do("tap Confirm");
            }

            // No settings action here: the PIN lock has to come from what the first session
            // stored.
            using var second = AppSession.Start(stateDirectory: device);
            Assert.IsType<PinBlockPage>(second.Platform.CurrentPage);
            foreach (var digit in "2580")
                second.Do("tap " + digit);

            Assert.IsType<HomePage>(second.Platform.CurrentPage);
        }

        [Fact]
        public void TheAppBackFromTheBackgroundAsksForThePin()
        {
            using var app = AccessApp.StartUnlocked(ApiServer.CreateUser(AccessApp.NewEmail()));

            app.Do("resume");

            Assert.IsType<PinBlockPage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void TheWalkthroughCardsLeadToTheLogin()
        {
            using var app = AccessApp.Start(firstUse: true);

            // The Continue button appears only on the third card, so tapping the second one must
            // not show it.
            Assert.DoesNotContain("Continue", app.Do("tap indicator2"));
            Assert.Contains("[button] Continue", app.Do("tap indicator3"));
            app.Do("tap Continue");

            Assert.Equal("//login", app.Location);
            // A new AppSettings reads what was stored, so this checks that finishing the cards
            // cleared the first-use flag.
            Assert.False(new AppSettings().IsFirstUse);
        }

        [Fact]
        public void OnIosTheWalkthroughAsksForTrackingConsentBeforeTheLogin()
        {
            using var platform = AccessApp.StartIos(firstUse: true);
            platform.Execute("tap indicator3");
            platform.Execute("tap Continue");
            Assert.IsType<AppTrackingPermissionPage>(platform.CurrentPage);

            platform.Execute("tap Continue");

            Assert.Equal("//login", platform.Location);
            // No tracking handler is registered on this head, so the consent counts as denied.
            Assert.Equal(PermissionStatus.Denied, new AppSettings().TrackingTransparencyStatus);
        }
    }
}
