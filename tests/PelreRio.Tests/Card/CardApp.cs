using System;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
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

        public static AppSession SignedIn(User user) => AppSession.SignedIn(user, () =>
        {
            Preferences.Set("UserIdNumber", user.NationalIdentifier);
            Preferences.Set("OnBoardingStatus", user.OnboardingStatus);
        });

        /// <summary>The user's virtual card, as requesting it leaves it.</summary>
        public static PelreRioApi.Card WithVirtualCard(User user)
        {
            var card = CardEndpoints.Issue(ApiServer.Store, user.Id, virtualCard: true);
            user.CardId = card.Id;
            return card;
        }

        public static PelreRioApi.Card CardOf(User user) => ApiServer.Store.Cards.Single(c => c.Id == user.CardId);

        /// <summary>An unnamed physical card handed out by the issuer (the stand-in's test call): its PAN and fourth-line code.</summary>
        public static (string Pan, string FourthLineCode) UnnamedCard()
        {
            using var http = ApiServer.Http;
            var body = http.PostAsync("/test/issuer/unnamed-card", null).Result.Content.ReadAsStringAsync().Result;
            var data = JsonDocument.Parse(body).RootElement.GetProperty("Data");
            return (data.GetProperty("pan").GetString(), data.GetProperty("fourthLineCode").GetString());
        }

        /// <summary>A delivery ordered through the API, as the order form sends it; delivered when asked.</summary>
        public static ShippingOrder Order(User user, bool delivered)
        {
            using var http = ApiServer.Http;
            http.PostAsJsonAsync("/card/v1/pedidos-ya/create-order-new", new { UserId = user.Id.ToString(), AddressStreet = "Florida 100", City = "Buenos Aires" })
                .Result.EnsureSuccessStatusCode();
            var order = ApiServer.Store.Orders.Last(o => o.UserId == user.Id);
            if (delivered)
                http.PostAsync("/card/v1/pedidos-ya/confirm-delivery?shippingIdentifier=" + order.Id, null).Result.EnsureSuccessStatusCode();
            return order;
        }
    }
}
