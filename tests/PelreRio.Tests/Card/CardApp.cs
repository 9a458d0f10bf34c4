using System;
using System.Linq;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xamarin.Essentials;

namespace PelreRio.Tests.Card
{
    /// <summary>
    /// An approved user with a national id (the card holder id the issuer looks up) and the app started signed in as
    /// that user, past the purchase disclaimer.
    /// </summary>
    internal static class CardApp
    {
        public static User ApprovedUser()
        {
            var user = ApiServer.CreateUser($"card{Guid.NewGuid():N}@test.ar", approved: true);
            user.NationalIdentifier = (30000000 + user.Id).ToString();
            return user;
        }

        public static AppSession SignedIn(User user, Action arrange = null) => AppSession.Start(() =>
        {
            Preferences.Set("IsFirstUse", false);
            Preferences.Set("IsLoggedIn", true);
            Preferences.Set("PurchaseDisclamerAcepted", true);
            Preferences.Set("UserId", user.Id.ToString());
            Preferences.Set("UserName", user.FullName);
            Preferences.Set("UserEmail", user.Email);
            Preferences.Set("UserIdNumber", user.NationalIdentifier);
            Preferences.Set("OnBoardingStatus", user.OnboardingStatus);
            arrange?.Invoke();
        });

        /// <summary>A user holding a virtual card issued through the API, as job 27 leaves it.</summary>
        public static PelreRioApi.Card WithVirtualCard(User user)
        {
            var card = CardEndpoints.Issue(ApiServer.Store, user.Id, virtualCard: true);
            user.CardId = card.Id;
            return card;
        }

        public static PelreRioApi.Card CardOf(User user) => ApiServer.Store.Cards.Single(c => c.Id == user.CardId);
    }
}
