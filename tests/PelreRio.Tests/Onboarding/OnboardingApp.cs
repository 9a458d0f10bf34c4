using System;
using System.Linq;
using Newtonsoft.Json;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xamarin.Essentials;

namespace PelreRio.Tests.Onboarding
{
    /// <summary>
    /// A user still to verify, the app started signed in as that user (past the purchase disclaimer), and
    /// the personal data and photo steps done beforehand when a test starts later in the flow (after the start: Home clears the steps of a
    /// user whose verification is incomplete).
    /// </summary>
    internal static class OnboardingApp
    {
        public const string Phone = "+5491122334455";

        public static User NewUser()
        {
            var user = ApiServer.CreateUser($"onb{Guid.NewGuid():N}@test.ar", name: "Ana Maria", lastName: "Lopez");
            user.PhoneNumber = Phone;
            return user;
        }

        public static string NationalId(User user) => (31000000 + user.Id).ToString();

        public static AppSession SignedIn(User user, Action arrange = null) => AppSession.SignedIn(user, () =>
        {
            Preferences.Set("UserPhoneNumber", user.PhoneNumber);
            Preferences.Set("OnBoardingStatus", user.OnboardingStatus);
            arrange?.Invoke();
        });

        /// <summary>Personal data done: the stored request and the phone verified at the API.</summary>
        public static void UserDataDone(User user)
        {
            user.PhoneVerified = true;
            Preferences.Set("IsUsrDataChecked", true);
            Preferences.Set("OnboardingObject", JsonConvert.SerializeObject(new PelreRio.Models.OnboardingRequest
            {
                Name = user.Name, LastName = user.LastName, NationalIdentifier = NationalId(user), DocumentType = "DNI",
                Country = "Argentina", ISOCode = "AR", ISOCode3 = "ARG", City = "Rosario", Address = "San Martin 55",
                ZipCode = "2000", Gender = "F", BirthDate = new DateTime(1990, 5, 1), PhoneNumber = user.PhoneNumber
            }));
        }

        /// <summary>Photos done: the three photos uploaded (the front one with the given content) and their steps checked.</summary>
        public static void PhotosDone(User user, byte[] frontContent = null)
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13 };
            foreach (var (kind, path, check) in new[]
            {
                ("documentfront", "PathDniFront", "IsDniFrontChecked"),
                ("documentrear", "PathDniRear", "IsDniRearChecked"),
                ("lifeproof", "PathLifeProof", "IsLifeProofChecked"),
            })
            {
                var upload = $"uploads/{user.Id}/{kind}/seed.png";
                ApiServer.Store.Uploads.Add(new Upload(upload, user.Id, kind, "seed.png", kind == "documentfront" ? frontContent ?? png : png));
                Preferences.Set(path, upload);
                Preferences.Set(check, true);
            }
        }

        public static string PhoneCode(User user) => ApiServer.Store.PhoneCodes[user.Id].Code;

        public static bool IsDone(string step) => Preferences.Get(step, false);
    }
}
