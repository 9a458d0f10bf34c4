using System;
using System.Globalization;
using System.Linq;
using System.Net.Http.Json;
using PelreRio.Host;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.Tests.Support;
using PelreRio.Views;
using PelreRioApi;
using Plugin.FirebasePushNotification;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PelreRio.Tests.Access
{
    /// <summary>The access and security jobs, each from the host's start against the API stand-in.</summary>
    public class AccessJobTests : IDisposable
    {
        public void Dispose() => AccessApp.ResetPlugins();

        /// <summary>
        /// A confirmed account with no sensor goes to PIN creation, and with a fingerprint sensor
        /// to biometric registration; an unconfirmed one goes to email confirmation.
        /// </summary>
        [Theory]
        [InlineData(true, false, typeof(PinCreationPage))]
        [InlineData(true, true, typeof(RegisterBiometricPage))]
        [InlineData(false, false, typeof(EmailConfirmationPage))]
        public void SigningInLeadsToTheLockSetupOrTheEmailConfirmation(bool confirmed, bool sensor, Type next)
        {
            var email = AccessApp.NewEmail();
            var user = confirmed ? ApiServer.CreateUser(email) : AccessApp.SignUpPending(email);
            using var app = AccessApp.Start();
            if (sensor)
                CrossFingerprint.Current = new FingerprintStandIn { Sensor = AuthenticationType.Fingerprint };

            AccessApp.LogIn(app, email, "Secret123");

            Assert.IsType(next, app.Platform.CurrentPage);
            var settings = new AppSettings();
            // UserId is stored for both kinds of account, but only a confirmed one is marked
            // logged in.
            Assert.Equal(confirmed, settings.IsLoggedIn);
            Assert.Equal(user.Id.ToString(), settings.UserId);
        }

        [Fact]
        public void SigningInWithGoogleCreatesTheUserAndLeadsToTheLockSetup()
        {
            var email = AccessApp.NewEmail();
            // From the login shown after a logout: the first login page must not answer the sign-in as well.
            using var app = AccessApp.StartUnlocked(ApiServer.CreateUser(AccessApp.NewEmail()));
            app.Do("tap Log out");
            app.Do("answer Yes");
            GoogleClientManager.StandInUser = new GoogleUser { GivenName = "Bea", FamilyName = "Gomez", Email = email, Picture = new Uri("https://example.com/bea.png") };

            app.Do("tap Continue with google");

            // The Google account is verified without a code, and the lock setup opens under the
            // login route.
            Assert.Equal("//login/pin_creation", app.Location);
            var user = ApiServer.Store.Users.Single(u => u.Email == email);
            Assert.True(user.EmailVerified);
            var settings = new AppSettings();
            Assert.True(settings.IsLoggedIn && settings.IsFromSocialNetwork);
            Assert.Equal(user.Id.ToString(), settings.UserId);
        }

        [Fact]
        public void SigningInWithGoogleWithoutAUserShowsTheCancelAlert()
        {
            using var app = AccessApp.Start();

            var screen = app.Do("tap Continue with google");

            // With StandInUser null, as ResetPlugins leaves it, the sign-in is reported canceled,
            // and no loading line appears on the screen.
            Assert.Contains("dialog: alert \"Google Auth\": Canceled", screen);
            Assert.DoesNotContain("loading:", screen);
            Assert.False(new AppSettings().IsLoggedIn);
        }

        [Fact]
        public void OnIosSigningInWithAppleCreatesTheUserAndLeadsToTheLockSetup()
        {
            var email = AccessApp.NewEmail();
            using var platform = AccessApp.StartIos();
            // StartIos registers the head's services, so the Apple service resolved here is the
            // head's AppleSignInService, cast so the account can be set before the tap.
            var apple = (AndroidHead.AppleSignInService)DependencyService.Get<IAppleSignInService>();
            apple.User = new AppleAccount { UserId = "apple-" + email, Email = email, Name = "Ceci", LastName = "Ruiz" };

            platform.Execute("tap Sign in with Apple");

            Assert.Equal("//login/pin_creation", platform.Location);
            // The Apple user id ends up in the new account's AppleId, and the address in
            // AppleMail.
            Assert.Equal("apple-" + email, ApiServer.Store.Users.Single(u => u.Email == email).AppleId);
            var settings = new AppSettings();
            Assert.True(settings.IsLoggedInWithApple && settings.IsLoggedIn);
            Assert.Equal(email, settings.AppleMail);
        }

        [Fact]
        public void CreatingAnAccountLeadsToTheEmailConfirmation()
        {
            var email = AccessApp.NewEmail();
            using var app = AccessApp.Start();
            app.Do("tap Register");
            app.Do("type Email " + email);
            app.Do("type Name Dana");
            app.Do("type \"Last name\" Soto");
            app.Do("type \"Your password\" Secret123");
            app.Do("type \"Phone number\" 1122334455");
            app.Do("tap Country");
            app.Do("tap Argentina");
            app.Do("tap termsAndConditions");

            app.Do("tap Continue");

            Assert.IsType<EmailConfirmationPage>(app.Platform.CurrentPage);
            var user = ApiServer.Store.Users.Single(u => u.Email == email);
            Assert.False(user.EmailVerified);
            // The Argentina country code is prefixed to the typed number: +54 and 1122334455 give
            // +541122334455.
            Assert.Equal("+541122334455", user.PhoneNumber);
            // The unconfirmed account's id is already kept on the device.
            Assert.Equal(user.Id.ToString(), new AppSettings().UserId);
        }

        [Fact]
        public void ConfirmingTheEmailWithTheResentCodeSignsIn()
        {
            var email = AccessApp.NewEmail();
            var user = AccessApp.SignUpPending(email);
            using var app = AccessApp.Start();
            AccessApp.LogIn(app, email, "Secret123");
            // The first token is kept to prove that Send again issued a different one, which is
            // then read from the store and typed.
            var firstCode = user.EmailToken;

            Assert.Contains("A new verification code has been sent", app.Do("tap Send again"));
            app.Do("answer Accept");
            Assert.NotEqual(firstCode, user.EmailToken);
            app.Do("type \"Enter confirmation code\" " + user.EmailToken);
            app.Do("tap Confirm email");

            Assert.IsType<PinCreationPage>(app.Platform.CurrentPage);
            Assert.True(user.EmailVerified);
            Assert.True(new AppSettings().IsLoggedIn);
        }

        [Fact]
        public void ARecoveredPasswordSignsIn()
        {
            var email = AccessApp.NewEmail();
            var user = ApiServer.CreateUser(email);
            using var app = AccessApp.Start();
            app.Do("tap Did you forget your password");
            app.Do("type \"Your email\" " + email);
            app.Do("tap Request new password");
            app.Do("type \"Verification code\" " + user.ResetToken);
            app.Do("type \"New password\" Newpass456");
            app.Do("type \"Confirm new password\" Newpass456");

            Assert.Contains("Password changed successfully", app.Do("tap changePasswordButton"));
            app.Do("answer Accept");
            // After the success alert is accepted the app is back at //login, and the new password
            // leads to PIN creation.
            Assert.Equal("//login", app.Location);
            AccessApp.LogIn(app, email, "Newpass456");

            Assert.IsType<PinCreationPage>(app.Platform.CurrentPage);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SettingUpTheAppLockStoresThePinAndTheBiometrics(bool sensor)
        {
            var email = AccessApp.NewEmail();
            ApiServer.CreateUser(email);
            // A first sign-in: the purchases disclaimer is not accepted yet.
            using var app = AccessApp.Start(settings => settings.PurchaseDisclamerAcepted = false);
            if (sensor)
                CrossFingerprint.Current = new FingerprintStandIn { Sensor = AuthenticationType.Fingerprint };
            AccessApp.LogIn(app, email, "Secret123");
            // With a sensor, the biometric page comes first, and its scan is tapped before the PIN
            // entries.
            if (sensor)
                app.Do("tap scanBiometric");

            app.Do("type \"Enter pin\" 2580");
            app.Do("type \"Confirm pin\" 2580");
            Assert.Contains("Pin set correctly", app.Do("tap Confirm"));

            // After the PIN the app is on the home route with two modals on top: the purchases
            // disclaimer, with an OkDialog above it.
            Assert.StartsWith("//main/home", app.Location);
            var modals = Application.Current.MainPage.Navigation.ModalStack;
            Assert.IsType<PelreRio.Views.Popups.PurchasesDisclaimerPopUpPage>(modals[modals.Count - 2]);
            Assert.IsType<PelreRio.Components.Dialogs.OkDialog>(modals.Last());
            var settings = new AppSettings();
            Assert.True(settings.IsPinSet);
            // FingerprintSaved follows the sensor row, and secure storage holds the new PIN.
            Assert.Equal(sensor, settings.FingerprintSaved);
            Assert.Equal("2580", AccessApp.StoredPin);
        }
    
        [Fact]
        public void TheRightPinUnlocksTheApp()
        {
            using var app = AccessApp.StartUnlocked(ApiServer.CreateUser(AccessApp.NewEmail()));

            // The PIN typed by StartUnlocked leaves the app on HomePage and logged in.
            Assert.IsType<HomePage>(app.Platform.CurrentPage);
            Assert.True(new AppSettings().IsLoggedIn);
        }

        [Fact]
        public void ThePinIsChangedAfterEnteringTheCurrentOne()
        {
            using var app = AccessApp.StartUnlocked(ApiServer.CreateUser(AccessApp.NewEmail()));
            app.Do("tap Configuration");
            app.Do("tap Create or change pin");

            // The current PIN 1357 is asked for before the change form, whose hint text is then on
            // screen.
            foreach (var digit in "1357")
                app.Do("tap " + digit);
            Assert.Contains(PelreRio.Languages.AppResources.YouCanChangeYourPinForANewOneHereRememberThatThePinIs_, app.Do("show"));
            app.Do("type \"Enter pin\" 2468");
            app.Do("type \"Confirm pin\" 2468");
            // The success toast is in Spanish here; the page then returns to ConfigPage, and
            // secure storage holds 2468.
            Assert.Contains("toast: PIN seteado correctamente.", app.Do("tap Change pin"));

            Assert.IsType<ConfigPage>(app.Platform.CurrentPage);
            Assert.Equal("2468", AccessApp.StoredPin);
        }

        [Fact]
        public void ThePasswordIsChangedAfterEnteringThePin()
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartUnlocked(user);
            app.Do("tap Configuration");
            app.Do("tap Change password");

            // Like the PIN change, the password screen first asks for the PIN 1357.
            foreach (var digit in "1357")
                app.Do("tap " + digit);
            app.Do("type \"Current password\" Secret123");
            app.Do("type \"New password\" Changed789");
            app.Do("type \"Confirm new password\" Changed789");
            Assert.Contains("Password changed successfully", app.Do("tap changePasswordButton"));
            app.Do("answer Accept");

            Assert.IsType<ConfigPage>(app.Platform.CurrentPage);
            Assert.True(Store.CheckPassword(user, "Changed789"));
        }

        [Fact]
        public void TheSettingsSwitchNotificationsAndLanguage()
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartUnlocked(user);
            var firebase = (FirebasePushNotificationStandIn)CrossFirebasePushNotification.Current;
            app.Do("tap Configuration");
            // A subscription for the user exists before any switch is touched.
            Assert.Contains(ApiServer.Store.Subscriptions, s => s.UserId == user.Id);

            app.Do("tap generalNotificationsSwitch");
            app.Do("tap newsAndPromotionsNotificationsSwitch");
            app.Do("type languagePicker Spanish");

            var settings = new AppSettings();
            // With both switches off, the settings flags are false, the store has no subscription
            // for the user and the last topic dropped is the marketing one. The picker's Spanish
            // choice is saved in the app properties and sets the UI culture to es.
            Assert.False(settings.IsGeneralNotificationsActive || settings.IsNewsAndPromotionsNotificationsActive);
            Assert.DoesNotContain(ApiServer.Store.Subscriptions, s => s.UserId == user.Id);
            Assert.Equal("pelrerio_marketing", firebase.UnsubscribedTopics.Last());
            Assert.Equal("Spanish", Application.Current.Properties["LenguageSelected"]);
            Assert.Equal("es", CultureInfo.CurrentUICulture.Name);

            // Turning general notifications back on adds the subscription again.
            app.Do("tap generalNotificationsSwitch");
            Assert.Contains(ApiServer.Store.Subscriptions, s => s.UserId == user.Id);

            // A page opened after the switch shows the Spanish texts.
            Assert.Contains("Ingresá tu contraseña", app.Do("tap Change password"));
        }

        [Fact]
        public void LoggingOutFromTheFlyoutClearsTheSessionAndShowsTheLogin()
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartUnlocked(user);

            Assert.Contains("Are you sure you want to exit", app.Do("tap Log out"));
            app.Do("answer Yes");

            // Logging out clears IsLoggedIn, IsPinSet, the user id (to an empty string), the
            // stored PIN (read back as null) and the user's subscriptions.
            Assert.IsType<LoginPage>(app.Platform.CurrentPage);
            var settings = new AppSettings();
            Assert.False(settings.IsLoggedIn || settings.IsPinSet);
            Assert.Equal("", settings.UserId);
            Assert.Null(AccessApp.StoredPin);
            Assert.DoesNotContain(ApiServer.Store.Subscriptions, s => s.UserId == user.Id);
        }
    }
}
