/*
 * Each test starts a fresh unverified user and signs in, then sets Preferences flags, stored phone
 * numbers or device permissions to begin at the step under test, and moves through the onboarding
 * routes with app.Do. It asserts the route reached (app.Location), the text shown, and that the
 * store got no phone code, upload or verified phone. Flags are set after sign-in because, as
 * OnboardingApp states, Home clears the steps of an incompletely verified user at start. Expected
 * texts pass through Text, so one data column can hold either a resource key or a literal Spanish
 * text.
 */
using System.Linq;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using PelreRio.ViewModels;
using PelreRioApi;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Onboarding
{
    /// <summary>The checks the onboarding jobs rest on: field rules, phone and code checks, step order, camera permission.</summary>
    public class OnboardingCheckTests
    {
        /// <summary>A resource text by key, else the text itself (the app's hard-coded Spanish ones).</summary>
        private static string Text(string keyOrText, params object[] args)
        {
            // ResourceManager.GetString returns null for an unknown name, so a literal such as "El
            // campo sólo acepta números" falls through unchanged, while "TheFieldXIsRequired"
            // resolves to its localized text.
            var text = AppResources.ResourceManager.GetString(keyOrText, AppResources.Culture) ?? keyOrText;
            // Format runs only when arguments are given, so a text with braces but no arguments is
            // returned as is; with "City" the required-field text gets the field name filled in.
            return args.Length == 0 ? text : string.Format(text, args);
        }

        /// <summary>
        /// Goes to the onboarding root and taps Next to reach the step hub; the caller disposes the
        /// returned session.
        /// </summary>
        private static AppSession OpenHub(User user)
        {
            var app = OnboardingApp.SignedIn(user);
            app.Do("go //onboarding");
            app.Do("tap Next");
            return app;
        }

        /// <summary>
        /// Fills identification number, city, address and postal code with valid values, so a test
        /// that then breaks one field sees only that field's error.
        /// </summary>
        private static void FillPersonalData(AppSession app, User user)
        {
            app.Do("tap " + AppResources.PersonalInformation);
            app.Do("type \"Identification number\" " + OnboardingApp.NationalId(user));
            app.Do("type City Rosario");
            app.Do("type Address San Martin 55");
            app.Do("type \"Postal code\" 2000");
        }

        [Theory]
        [InlineData("Incomplete", "//onboarding")]
        [InlineData("MetamapVerifying", "//onboardingsuccess")]
        [InlineData("Rejected", "//onboardingrejected")]
        public void SendTab_WhileNotApproved_GoesToTheScreenOfTheVerificationStatus(string status, string reached)
        {
            var user = OnboardingApp.NewUser();
            user.OnboardingStatus = status;
            using var app = OnboardingApp.SignedIn(user);

            app.Do("tap Send");

            Assert.Equal(reached, app.Location);
        }

        /// <summary>
        /// Labels with spaces are quoted so the command takes them as one field; an empty value
        /// clears the field; the last column is the name put into the required-field text, which
        /// for the identification number is "National identifier".
        /// </summary>
        [Theory]
        [InlineData("Name", "Ana3", "CannotUseNumbersInThisField", null)]
        [InlineData("\"Last name\"", "", "TheFieldXIsRequired", "Last name")]
        [InlineData("City", "", "TheFieldXIsRequired", "City")]
        [InlineData("\"Identification number\"", "", "TheFieldXIsRequired", "National identifier")]
        [InlineData("\"Postal code\"", "10A3", "El campo sólo acepta números", null)]
        public void PersonalData_AFieldBreakingItsRule_ShowsItsTextAndStays(string field, string value, string expected, string fieldName)
        {
            var user = OnboardingApp.NewUser();
            using var app = OpenHub(user);
            FillPersonalData(app, user);
            app.Do($"type {field} {value}");

            var screen = app.Do("tap Next");

            // EndsWith because the route reached has a prefix before the page name.
            Assert.EndsWith("onboarding_userdata", app.Location);
            Assert.Contains(fieldName == null ? Text(expected) : Text(expected, fieldName), screen);
        }

        [Theory]
        [InlineData("Argentina", "DNI")]
        [InlineData("Brazil", "Passport")]
        public void PersonalData_ChoosingACountry_SelectsOneOfItsDocumentTypes(string country, string documentType)
        {
            using var app = OpenHub(OnboardingApp.NewUser());
            app.Do("tap " + AppResources.PersonalInformation);
            // Tapping the current country opens the country picker; choosing a country must select
            // a document type for it, DNI for Argentina and Passport for Brazil.
            app.Do("tap Argentina");
            var screen = app.Do("tap " + country);

            Assert.Contains("[picker] " + documentType, screen);
        }

        /// <summary>
        /// Rows: a truncated CUIT, an empty CUIT, and a valid CUIT with no professional activity
        /// chosen.
        /// </summary>
        [Theory]
        [InlineData("20-30123", "Engineer", "El Cuit informado es inválido")]
        [InlineData("", "Engineer", "TheFieldXIsRequired")]
        [InlineData("20-30123457-3", null, "YouMustSelectAProfessionalActivity")]
        public void PersonalDataFinish_BadCuitOrNoActivity_ShowsItsTextAndStays(string cuit, string activity, string expected)
        {
            var user = OnboardingApp.NewUser();
            using var app = OpenHub(user);
            FillPersonalData(app, user);
            app.Do("tap Next");
            if (activity != null)
                app.Do("type \"Professional activity\" " + activity);
            app.Do("type \"Purpose of the operation\" Business");
            app.Do("type CUIL " + cuit);

            var screen = app.Do("tap Finish");

            Assert.EndsWith("onboarding_userdatafinish", app.Location);
            // Only the required-field text takes an argument, the field name "Cuit".
            Assert.Contains(expected == "TheFieldXIsRequired" ? Text(expected, "Cuit") : Text(expected), screen);
        }

        [Fact]
        public void PersonalData_AccentedNamesAndAnAddressWithQueryCharacters_ReachThePhoneCheckUnchanged()
        {
            var user = OnboardingApp.NewUser();
            using var app = OpenHub(user);
            FillPersonalData(app, user);
            // Accents, '#' and '&' would change meaning if carried unescaped in a route query; the
            // phone page's view model must receive them exactly as typed.
            app.Do("type Name José María");
            app.Do("type \"Last name\" Muñoz");
            app.Do("type Address Mitre 1200 #4 & Paz");
            app.Do("tap Next");
            app.Do("type \"Professional activity\" Engineer");
            app.Do("type \"Purpose of the operation\" Business");
            app.Do("type CUIL 20-30123457-3");
            app.Do("tap Finish");
            app.Do("tap " + AppResources.SendCodeBySMS);

            var vm = Assert.IsType<OnBoardingPhoneVerificationViewModel>(app.ViewModel);
            Assert.Equal(("José María", "Muñoz", "Mitre 1200 #4 & Paz"), (vm.OnboardingObject.Name, vm.OnboardingObject.LastName, vm.OnboardingObject.Address));
        }

        /// <summary>
        /// The first row stores a +86 number and types nothing, refused by its prefix; the second
        /// keeps the valid stored number but types a three-digit one.
        /// </summary>
        [Theory]
        [InlineData("+8613812345678", null, "TextCantSendVerificationCode")]
        [InlineData(OnboardingApp.Phone, "123", "YouMustEnterAVaidPhoneNumber")]
        public void Cellphone_RestrictedPrefixOrInvalidNumber_SendsNoCode(string storedPhone, string typed, string expected)
        {
            var user = OnboardingApp.NewUser();
            using var app = OpenHub(user);
            // Set after sign-in so it replaces the phone number SignedIn stored.
            Preferences.Set("UserPhoneNumber", storedPhone);
            // An empty JSON object satisfies the cellphone page's query parameter when reached
            // directly.
            app.Do("go onboarding_cellphone?OnboardingObject={}");
            if (typed != null)
                app.Do("type \"Número de Teléfono\" " + typed);

            var screen = app.Do("tap " + AppResources.SendCodeBySMS);

            Assert.DoesNotContain("onboarding_phoneverification", app.Location);
            Assert.Contains(Text(expected, "+86"), screen);
            // A refused number must create no phone code at the API for this user.
            Assert.False(ApiServer.Store.PhoneCodes.ContainsKey(user.Id));
        }

        /// <summary>
        /// An empty code and a wrong six-digit code must both be refused on the verification page.
        /// </summary>
        [Theory]
        [InlineData("", "YouNeedToCompleteTheCodeToContinue")]
        [InlineData("000000", "TheEnteredCodeIsIncorrect")]
        public void PhoneVerification_EmptyOrWrongCode_IsRefused(string code, string expected)
        {
            var user = OnboardingApp.NewUser();
            using var app = OpenHub(user);
            app.Do("go onboarding_cellphone?OnboardingObject={}");
            app.Do("tap " + AppResources.SendCodeBySMS);
            app.Do("type codeEntry " + code);

            var screen = app.Do("tap Continue");

            Assert.EndsWith("onboarding_phoneverification", app.Location);
            Assert.Contains(Text(expected), screen);
            Assert.False(OnboardingApp.IsDone("IsUsrDataChecked"));
            // Neither the local personal-data flag nor the API's phone verification may be set by
            // a refused code.
            Assert.False(user.PhoneVerified);
        }

        /// <summary>
        /// Each row marks the steps before some step done and then taps the step after the first
        /// one not done, which must be refused.
        /// </summary>
        [Theory]
        [InlineData("", "FrontOfIdCard")]
        [InlineData("IsUsrDataChecked", "BackOfIdCard")]
        [InlineData("IsUsrDataChecked IsDniFrontChecked", "TakeSelfie")]
        [InlineData("IsUsrDataChecked IsDniFrontChecked IsDniRearChecked", "Validate")]
        public void Hub_AStepBeforeTheOnesAboveIt_IsRefused(string done, string step)
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);
            // Splitting an empty string yields one empty entry, which the length filter drops, so
            // the first row sets no flag.
            foreach (var flag in done.Split(' ').Where(f => f.Length > 0))
                Preferences.Set(flag, true);
            app.Do("go //onboarding");
            app.Do("tap Next");

            var screen = app.Do("tap " + Text(step));

            Assert.Equal("//onboarding/onboarding_status", app.Location);
            Assert.Contains(AppResources.YouMustCompleteTheStepsAboveToContinue, screen);
            // A refused step must not reach the camera or upload anything for this user.
            Assert.DoesNotContain(ApiServer.Store.Uploads, u => u.UserId == user.Id);
        }

        [Fact]
        public void Photo_WhoseUploadFails_LeavesItsStepNotDone()
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);
            // Personal data is marked done after sign-in, so the front-photo step is allowed.
            OnboardingApp.UserDataDone(user);
            app.Do("go //onboarding");
            app.Do("tap Next");
            app.Do("tap " + AppResources.FrontOfIdCard);
            app.Do("tap " + AppResources.TakePhoto);
            app.Do("tap takePhotoButton");
            // The captured photo's file, found through the path the photo step stored, is emptied
            // before Confirm so its upload fails.
            System.IO.File.WriteAllBytes(Preferences.Get("PathDniFront", ""), new byte[0]);

            Assert.Contains(AppResources.TextUploadImageError, app.Do("tap " + AppResources.Confirm));
            // The failed upload must leave the front step unchecked so the user can retry it.
            Assert.False(OnboardingApp.IsDone("IsDniFrontChecked"));
        }

        [Theory]
        [InlineData(true, "Ahora no", "//main/home", null)]
        [InlineData(true, "Abrir Ajustes", "onboarding_permissions", "app settings: opened")]
        [InlineData(false, "Accept", "onboarding_permissions", null)]
        public void CameraPermissionMissingOrNoCamera_PermissionsPageOffersTheSettingsOrSaysSo(bool permissionDenied, string answer, string reached, string deviceAction)
        {
            var user = OnboardingApp.NewUser();
            // The camera permission is set while the session starts, denied or granted by row.
            using var app = OnboardingApp.SignedIn(user, () => StandIn.SetPermission<Permissions.Camera>(permissionDenied ? PermissionStatus.Denied : PermissionStatus.Granted));
            var camera = Plugin.Media.CrossMedia.Current;
            // The media plugin's current instance is swapped and put back in finally, so later
            // tests keep their camera; denied rows have a camera, so the denial is the only
            // problem, while the granted row has none.
            Plugin.Media.CrossMedia.Current = new Plugin.Media.MediaStandIn { IsCameraAvailable = permissionDenied };
            try
            {
                OnboardingApp.UserDataDone(user);
                app.Do("go //onboarding");
                app.Do("tap Next");
                app.Do("tap " + AppResources.FrontOfIdCard);
                Assert.Contains("onboarding_permissions", app.Location);

                var screen = app.Do("tap " + AppResources.Continue);
                // The alert differs by cause: a missing permission or a missing camera.
                Assert.Contains(permissionDenied ? AppResources.CameraPermissionNotAvailable : AppResources.WeAreSorryButTheCameraIsNotAvailable, screen);
                // "Ahora no" leaves to Home, "Abrir Ajustes" stays and opens the app settings, and
                // "Accept" just stays on the permissions page.
                app.Do("answer " + answer);

                Assert.EndsWith(reached, app.Location);
                if (deviceAction != null)
                    Assert.Contains(deviceAction, StandIn.Log);
            }
            finally
            {
                Plugin.Media.CrossMedia.Current = camera;
            }
        }
    }
}
