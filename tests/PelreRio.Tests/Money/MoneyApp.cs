using System;
using System.Linq;
using System.Net.Http.Json;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xamarin.Essentials;

namespace PelreRio.Tests.Money
{
    /// <summary>
    /// Identity-approved users with money, the device's address book, and the app started signed in as one of them,
    /// past the purchase disclaimer.
    /// </summary>
    internal static class MoneyApp
    {
        public static User Approved(string name, decimal usd = 0m)
        {
            var user = ApiServer.CreateUser($"money{Guid.NewGuid():N}@test.ar", name: name, approved: true);
            user.NationalIdentifier = (20000000 + user.Id).ToString();
            user.Usd = usd;
            return user;
        }

        /// <summary>Signs in as <paramref name="user"/> with the given users in the address book.</summary>
        public static AppSession SignedIn(User user, params User[] contacts) => Start(user, null, contacts);

        /// <summary>As <see cref="SignedIn"/>, then <paramref name="more"/> arranges the device further.</summary>
        public static AppSession Start(User user, Action more, params User[] contacts) => AppSession.SignedIn(user, () =>
        {
            Preferences.Set("UserIdNumber", user.NationalIdentifier);
            foreach (var contact in contacts)
                StandIn.Contacts.Add(new Contact { GivenName = contact.Name, FamilyName = contact.LastName, Emails = { new ContactEmail(contact.Email) } });
            more?.Invoke();
        });

        /// <summary>From the Send or Ask tab: picks the contact and types the amount, then Continue.</summary>
        public static string Amount(AppSession app, string tab, User contact, string amount)
        {
            app.Do("tap " + tab);
            app.Do("tap " + contact.Name);
            app.Do("type \"$ 0.00\" " + amount);
            app.Do("type Concept Cena");
            return app.Do("tap Continue");
        }

        /// <summary>Asks <paramref name="payer"/> for money as <paramref name="requester"/>, as the Ask tab sends it.</summary>
        public static Movement Request(User requester, User payer, decimal amount)
        {
            using var http = ApiServer.Http;
            http.PostAsJsonAsync("/transactions/v1/request-money?userId=" + requester.Id, new { ContactIdTo = payer.Id.ToString(), Amount = amount, Concept = "Cena" })
                .Result.EnsureSuccessStatusCode();
            return ApiServer.Store.Movements.Last();
        }

        /// <summary>Sends money through the API, as the Send tab does.</summary>
        public static void Send(User from, User to, decimal amount)
        {
            using var http = ApiServer.Http;
            http.PostAsJsonAsync("/transactions/v1/transaction?userId=" + from.Id, new { ContactIdTo = to.Id.ToString(), Amount = amount, Concept = "Cena" })
                .Result.EnsureSuccessStatusCode();
        }

        /// <summary>The Nuvei stand-in's test call: the card payment is approved; returns the URL the form moves on to.</summary>
        public static string MarkPaid(string checkoutUrl)
        {
            using var http = ApiServer.Http;
            var body = http.PostAsync("/test/nuvei/" + checkoutUrl.Split('/').Last() + "/paid", null).Result.Content.ReadAsStringAsync().Result;
            return System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("Data").GetString();
        }
    }
}
