using System;
using System.Linq;
using PelreRio.Settings;
using PelreRio.Tests.Support;
using PelreRio.Views;
using PelreRioApi;
using Xunit;
using R = PelreRio.Languages.AppResources;

namespace PelreRio.Tests.Access
{
    /// <summary>The checks the access jobs rest on: empty or invalid fields, wrong codes and passwords, wrong PIN counts.</summary>
    public class AccessCheckTests : IDisposable
    {
        public void Dispose() => AccessApp.ResetPlugins();

        /// <summary>
        /// Row one types an empty email, row two the created account's address with no password,
        /// and row three that address with a wrong password, whose Spanish message is compared
        /// literally.
        /// </summary>
        [Theory]
        [InlineData("", "", "You must complete all the fields")]
        [InlineData("user", "", "You must complete all the fields")]
        [InlineData("user", "Wrong1234", "El e-mail o la contraseña son incorrectos")]
        public void SigningInWithMissingFieldsOrAWrongPasswordShowsWhy(string email, string password, string message)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.Start();

            var screen = AccessApp.LogIn(app, email == "user" ? user.Email : email, password);

            Assert.Contains(message, screen);
            // The refusal keeps the login route, and IsLoggedIn stays false.
            Assert.StartsWith("//login/", app.Location);
            Assert.False(new AppSettings().IsLoggedIn);
        }

        /// <summary>
        /// The country and terms rows carry null because they only skip the matching tap below; the
        /// blank last name checks that whitespace counts as missing.
        /// </summary>
        [Theory]
        [InlineData("Email", "ana.example.com", nameof(R.TheEmailAddressIsInvalid))]
        [InlineData("Name", "Ana2", nameof(R.CannotUseNumbersInThisField))]
        [InlineData("Last name", " ", "TheFieldXIsRequired:LastName")]
        [InlineData("Your password", "password1", nameof(R.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_))]
        [InlineData("Phone number", "12345", nameof(R.YouMustEnterAVaidPhoneNumber))]
        [InlineData("country", null, nameof(R.CountryCodeRequired))]
        [InlineData("terms", null, "TheFieldXIsRequired:TermsAndConditions")]
        public void CreatingAnAccountChecksEveryField(string field, string value, string message)
        {
            var email = AccessApp.NewEmail();
            using var app = AccessApp.Start();
            app.Do("tap Register");
            // Each row types valid text in all five entries except the one it names (for example
            // Ana2 into Name); the country and terms rows match no entry.
            foreach (var (entry, text) in new[] { ("Email", email), ("Name", "Ana"), ("Last name", "Perez"), ("Your password", "Secret123"), ("Phone number", "1122334455") })
                app.Do($"type \"{entry}\" {(entry == field ? value : text)}");
            if (field != "country")
            {
                app.Do("tap Country");
                app.Do("tap Argentina");
            }
            if (field != "terms")
                app.Do("tap termsAndConditions");

            var screen = app.Do("tap Continue");

            Assert.Contains(Text(message), screen);
            // No account with the fresh address reached the store.
            Assert.DoesNotContain(ApiServer.Store.Users, u => u.Email == email);
        }

        [Theory]
        [InlineData("", nameof(R.PleaseEnterTheValidationCode))]
        [InlineData("WRONG1", nameof(R.TheVerificationCodeIsIncorrectPleaseTryAgain))]
        public void ConfirmingTheEmailNeedsTheRightCode(string code, string message)
        {
            var email = AccessApp.NewEmail();
            // An unconfirmed account is sent from login to the email confirmation page.
            var user = AccessApp.SignUpPending(email);
            using var app = AccessApp.Start();
            AccessApp.LogIn(app, email, "Secret123");
            app.Do("type \"Enter confirmation code\" " + code);

            Assert.Contains(Text(message), app.Do("tap Confirm email"));
            Assert.IsType<EmailConfirmationPage>(app.Platform.CurrentPage);
            Assert.False(user.EmailVerified);
        }

        /// <summary>
        /// Row one fails on the email and stops at the request. The others send the account's real
        /// ResetToken, except the last, which sends 000000 with matching passwords. The new
        /// password is password1 only in the weak-password row and Newpass456 otherwise, so row
        /// three differs from its confirmation only by the trailing '!'.
        /// </summary>
        [Theory]
        [InlineData("ana.example.com", null, null, nameof(R.TheEmailAddressIsInvalid))]
        [InlineData("user", "code", "password1", nameof(R.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_))]
        [InlineData("user", "code", "Newpass456!", nameof(R.PasswordsDoNotMatch))]
        [InlineData("user", "000000", "Newpass456", "El código de verificación es incorrecto")]
        public void RecoveringThePasswordChecksTheEmailCodeAndNewPassword(string email, string code, string confirmation, string message)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.Start();
            app.Do("tap Did you forget your password");
            app.Do("type \"Your email\" " + (email == "user" ? user.Email : email));
            var screen = app.Do("tap Request new password");
            if (code != null)
            {
                app.Do("type \"Verification code\" " + (code == "code" ? user.ResetToken : code));
                app.Do("type \"New password\" " + (confirmation == "password1" ? confirmation : "Newpass456"));
                app.Do("type \"Confirm new password\" " + confirmation);
                screen = app.Do("tap changePasswordButton");
            }

            Assert.Contains(Text(message), screen);
            // Secret123 still matching shows that no row changed the stored password.
            Assert.True(Store.CheckPassword(user, "Secret123"));
        }

        [Theory]
        [InlineData("", "", "TheFieldXIsRequired:PIN")]
        [InlineData("1234", "", "TheFieldXIsRequired:ConfirmPin")]
        [InlineData("1234", "1235", nameof(R.PinsDoNotMatch))]
        public void CreatingThePinNeedsBothMatchingFields(string pin, string confirmation, string message)
        {
            using var app = AccessApp.Start();
            // A confirmed account, with no sensor after Start, goes from login to PIN creation.
            AccessApp.LogIn(app, ApiServer.CreateUser(AccessApp.NewEmail()).Email, "Secret123");
            app.Do("type \"Enter pin\" " + pin);
            app.Do("type \"Confirm pin\" " + confirmation);

            Assert.Contains(Text(message), app.Do("tap Confirm"));
            Assert.IsType<PinCreationPage>(app.Platform.CurrentPage);
            Assert.False(new AppSettings().IsPinSet);
        }

        /// <summary>
        /// One pass of the outer loop is one wrong attempt: 2468 against the set PIN 1357. Two
        /// attempts keep the PIN page and the session; the third brings the too-many-attempts
        /// toast, the login page and a logged-out session.
        /// </summary>
        [Theory]
        [InlineData(2, typeof(PinBlockPage), true)]
        [InlineData(3, typeof(LoginPage), false)]
        public void TheThirdWrongPinLogsOut(int wrongPins, Type page, bool loggedIn)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartLoggedIn(user, settings => AccessApp.StartLockedWith(settings, "1357"));
            var screen = "";

            for (var i = 0; i < wrongPins; i++)
                foreach (var digit in "2468")
                    screen = app.Do("tap " + digit);

            // Comparing with !loggedIn requires the toast in the three-attempt row and forbids it
            // in the two-attempt row.
            Assert.Equal(!loggedIn, screen.Contains("toast: Demasiados intentos fallidos"));
            // The home page shown under the login reports its failed loads (the user id is cleared): closed here.
            while (app.Platform.CurrentPage is PelreRio.Components.Dialogs.OkDialog)
                app.Do("tap Ok");
            Assert.IsType(page, app.Platform.CurrentPage);
            Assert.Equal(loggedIn, new AppSettings().IsLoggedIn);
        }

        [Theory]
        [InlineData("", "Changed789", "Changed789", "TheFieldXIsRequired:CurrentPassword")]
        [InlineData("Secret123", "changed", "changed", nameof(R.ThePasswordMustBeAtLeastEightCharactersLongOneUppercaseLetterOneLowercaseLetter_))]
        [InlineData("Secret123", "Changed789", "Changed780", nameof(R.PasswordsDoNotMatch))]
        [InlineData("Wrong1234", "Changed789", "Changed789", "La contraseña actual es incorrecta")]
        public void ChangingThePasswordChecksTheFieldsAndTheCurrentPassword(string current, string password, string confirmation, string message)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartLoggedIn(user);
            // No PIN is set in this session, and the form is filled right after the route change.
            app.Do("go change_password");
            app.Do("type \"Current password\" " + current);
            app.Do("type \"New password\" " + password);
            app.Do("type \"Confirm new password\" " + confirmation);

            Assert.Contains(Text(message), app.Do("tap changePasswordButton"));
            Assert.True(Store.CheckPassword(user, "Secret123"));
        }

        /// <summary>
        /// These are literal Spanish texts compared without Text, so they must match the displayed
        /// words exactly.
        /// </summary>
        [Theory]
        [InlineData("", "", "El campo PIN es requerido.")]
        [InlineData("1234", "", "El campo Confirmar PIN es requerido.")]
        [InlineData("1234", "4321", "Los PINs no coinciden.")]
        public void ChangingThePinNeedsBothMatchingFields(string pin, string confirmation, string message)
        {
            using var app = AccessApp.StartLoggedIn(ApiServer.CreateUser(AccessApp.NewEmail()));
            app.Do("go create_or_change_pin");
            app.Do("type \"Enter pin\" " + pin);
            app.Do("type \"Confirm pin\" " + confirmation);

            Assert.Contains(message, app.Do("tap Create pin"));
            Assert.False(new AppSettings().IsPinSet);
        }

        /// <summary>
        /// Reaching either screen from Configuration asks for the PIN again. Three wrong attempts
        /// return to ConfigPage and leave the stored PIN at 1357, instead of the login page the
        /// startup lock shows after its third.
        /// </summary>
        [Theory]
        [InlineData("create_or_change_pin")]
        [InlineData("change_password")]
        public void ThreeWrongPinsLeaveTheProtectedSettingsScreen(string route)
        {
            var user = ApiServer.CreateUser(AccessApp.NewEmail());
            using var app = AccessApp.StartUnlocked(user);
            app.Do("tap Configuration");
            app.Do("go " + route);

            for (var i = 0; i < 3; i++)
                foreach (var digit in "2468")
                    app.Do("tap " + digit);

            Assert.IsType<ConfigPage>(app.Platform.CurrentPage);
            Assert.Equal("1357", AccessApp.StoredPin);
        }

        /// <summary>A resource's text; "Key:Field" formats TheFieldXIsRequired-style keys with another resource (or a literal).</summary>
        private static string Text(string message)
        {
            // "TheFieldXIsRequired:LastName" splits in two, and the first part's resource is
            // formatted with the LastName resource, or with the literal if there is none. A
            // literal such as the Spanish login message finds no resource, so text equals message
            // and is returned as is. A single key comes back as its text in the current UI
            // culture.
            var parts = message.Split(':');
            var text = R.ResourceManager.GetString(parts[0]) ?? message;
            return parts.Length == 1 || text == message ? text : string.Format(text, R.ResourceManager.GetString(parts[1]) ?? parts[1]);
        }
    }
}
