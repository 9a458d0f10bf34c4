using System;
using System.Linq;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Onboarding
{
    /// <summary>Identity verification from the app's start against the API stand-in.</summary>
    public class OnboardingJobTests
    {
        [Fact]
        public void SendTabRedirectsToVerification_PostponeGoesHome_NextOpensTheStepsHub()
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);

            // The user was created without approval, and tapping Send lands on //onboarding.
            app.Do("tap Send");
            Assert.Equal("//onboarding", app.Location);
            // Postponing asks for confirmation, and Exit is the answer that returns home.
            // StartsWith allows more after //main/home in the location.
            app.Do("tap Another time");
            app.Do("answer Exit");
            Assert.StartsWith("//main/home", app.Location);

            app.Do("tap Send");
            var hub = app.Do("tap Next");
            Assert.Equal("//onboarding/onboarding_status", app.Location);
            // Tap returns the screen printed after it, and the hub must list all five steps as
            // buttons under their localized labels.
            foreach (var step in new[] { AppResources.PersonalInformation, AppResources.FrontOfIdCard, AppResources.BackOfIdCard, AppResources.TakeSelfie, AppResources.Validate })
                Assert.Contains("[button] " + step, hub);
        }

        [Fact]
        public void PersonalDataThenPhoneCode_WrongCodeRefused_RightCodeMarksTheStepDone()
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);
            app.Do("go //onboarding");
            app.Do("tap Next");
            app.Do("tap " + AppResources.PersonalInformation);
            // The identification number typed here is the one NationalId derives (user Id 7 gives
            // 31000007), so the stored request can be matched against it below.
            app.Do("type \"Identification number\" " + OnboardingApp.NationalId(user));
            app.Do("type City Rosario");
            app.Do("type Address San Martin 55");
            app.Do("type \"Postal code\" 2000");
            app.Do("tap Next");
            // Next on the first data form leads to userdatafinish, which takes the activity,
            // purpose and CUIL.
            Assert.EndsWith("onboarding_userdatafinish", app.Location);
            app.Do("type \"Professional activity\" Engineer");
            app.Do("type \"Purpose of the operation\" Business");
            app.Do("type CUIL 20-30123457-3");
            app.Do("tap Finish");
            Assert.EndsWith("onboarding_cellphone", app.Location);
            app.Do("tap " + AppResources.SendCodeBySMS);
            Assert.EndsWith("onboarding_phoneverification", app.Location);

            // A code of 000000 is expected to be refused. The error dialog must be accepted, and
            // the personal data step stays unchecked.
            app.Do("type codeEntry 000000");
            var refused = app.Do("tap Continue");
            Assert.Contains(AppResources.TheEnteredCodeIsIncorrect, refused);
            app.Do("answer " + AppResources.Accept);
            Assert.False(OnboardingApp.IsDone("IsUsrDataChecked"));

            app.Do("type codeEntry " + OnboardingApp.PhoneCode(user));
            app.Do("tap Continue");
            Assert.Equal("//onboarding/onboarding_status", app.Location);
            // Only once the code is accepted are the step checked and the phone verified at the
            // API. The collected request is then saved as JSON in OnboardingObject.
            Assert.True(OnboardingApp.IsDone("IsUsrDataChecked"));
            Assert.True(user.PhoneVerified);
            var request = Preferences.Get("OnboardingObject", "");
            Assert.Contains("\"NationalIdentifier\":\"" + OnboardingApp.NationalId(user) + "\"", request);
            Assert.Contains("\"PhoneNumber\":\"" + OnboardingApp.Phone + "\"", request);
            Assert.Contains("\"ProfessionalActivity\":\"Engineer\"", request);
        }

        [Fact]
        public void PhotographIdFrontBackAndSelfie_EachIsUploadedAndChecked()
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);
            // Seeds the personal data step as done, so the test starts on the photos.
            OnboardingApp.UserDataDone(user);
            app.Do("go //onboarding");
            app.Do("tap Next");

            // Each photo step has its hub button, its screen onboarding_{kind}, and the preference
            // that should then hold the upload's path.
            foreach (var (step, kind, path) in new[]
            {
                (AppResources.FrontOfIdCard, "documentfront", "PathDniFront"),
                (AppResources.BackOfIdCard, "documentrear", "PathDniRear"),
                (AppResources.TakeSelfie, "lifeproof", "PathLifeProof"),
            })
            {
                app.Do("tap " + step);
                Assert.EndsWith("onboarding_" + kind, app.Location);
                // The selfie step's camera button is labelled TakeSelfie, and the document steps'
                // button is labelled TakePhoto.
                app.Do("tap " + (kind == "lifeproof" ? AppResources.TakeSelfie : AppResources.TakePhoto));
                Assert.EndsWith("onboarding_camera", app.Location);
                app.Do("tap takePhotoButton");
                Assert.Contains("onboarding_documentconfirm", app.Location);
                app.Do("tap " + AppResources.Confirm);
                Assert.Equal("//onboarding/onboarding_status", app.Location);
                // This user's newest upload must be of the step's kind and begin with the PNG
                // signature bytes. The step's path preference must name that upload.
                var upload = ApiServer.Store.Uploads.Last(u => u.UserId == user.Id);
                Assert.Equal(kind, upload.Kind);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, upload.Content.Take(4));
                Assert.Equal(upload.Path, Preferences.Get(path, ""));
            }
            Assert.True(OnboardingApp.IsDone("IsDniFrontChecked") && OnboardingApp.IsDone("IsDniRearChecked") && OnboardingApp.IsDone("IsLifeProofChecked"));
            // Counts the printed lines that are only a check mark. After subtracting one, three
            // must remain, so the screen shows four marks in all.
            Assert.Equal(3, app.Do("show").Split('\n').Count(l => l.Trim() == "✓") - 1);
        }

        [Fact]
        public void RejectedPhotoComesBackMarked_RetakenThenValidated_AdvisorChosen()
        {
            var user = OnboardingApp.NewUser();
            using var app = OnboardingApp.SignedIn(user);
            OnboardingApp.UserDataDone(user);
            // The front's content is 16 bytes without the PNG signature the other two seeded
            // photos carry, and only the front is expected to be rejected.
            OnboardingApp.PhotosDone(user, frontContent: new byte[16]);
            app.Do("go //onboarding");
            app.Do("tap Next");

            app.Do("tap " + AppResources.Validate);
            // Pumps the platform, with a 40-second limit, until the dialog about rejected photos
            // is open, and only then reads the screen.
            app.Platform.Pump(() => app.Platform.Dialogs.Any(d => d.Message == AppResources.SomePhotosWereRejectedPleaseVerify), TimeSpan.FromSeconds(40));
            var marked = app.Do("show");
            Assert.Contains("La foto del frente del documento no es válida", marked);
            Assert.True(OnboardingApp.IsDone("IsDniFrontRejected"));
            // The rejected front's path is cleared to an empty string. The default x tells a
            // cleared value apart from a missing key.
            Assert.Equal("", Preferences.Get("PathDniFront", "x"));
            app.Do("answer Ok");

            // Retaking the front photo must remove the rejection message from the hub.
            app.Do("tap " + AppResources.FrontOfIdCard);
            app.Do("tap " + AppResources.TakePhoto);
            app.Do("tap takePhotoButton");
            app.Do("tap " + AppResources.Confirm);
            Assert.DoesNotContain("no es válida", app.Do("show"));

            app.Do("tap " + AppResources.Validate);
            app.Platform.Pump(() => app.Location.EndsWith("onboarding_comercialadvisor") && app.Do("show").Contains("advisorPicker"), TimeSpan.FromSeconds(40));
            // At this point the API holds MetamapApproved, while the app's stored status still
            // reads MetamapVerifying.
            Assert.Equal("MetamapApproved", user.OnboardingStatus);
            Assert.Equal("MetamapVerifying", Preferences.Get("OnBoardingStatus", ""));

            // Code 101 does not match Gómez Martín and is refused with a message. After Ok, 102 is
            // accepted, the flow ends on the success screen and the user's advisor at the API
            // becomes 2.
            app.Do("type advisorPicker Gómez Martín");
            app.Do("type advisorCode 101");
            Assert.Contains("El codigo no corresponde con el asesor seleccionado", app.Do("tap Continue"));
            app.Do("tap Ok");
            app.Do("type advisorCode 102");
            app.Do("tap Continue");
            Assert.EndsWith("onboarding_success", app.Location);
            Assert.Equal("2", user.AdvisorId);
        }
    }
}
