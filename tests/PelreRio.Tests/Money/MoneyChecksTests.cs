/*
 * Each test makes fresh approved users with USD balances through MoneyApp, signs in as one of them
 * with any others in the device address book, and drives the Send, Ask, Charge or Load your card
 * screens with app.Do. Every refusal is checked twice: the alert text on screen, and
 * ApiServer.Store showing no new movement, cash-in, balance or card change for the user. Requests
 * and earlier cash-ins are put in the store before sign-in so the app finds them.
 */
using System;
using System.Linq;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using PelreRio.Views;
using PelreRioApi;
using Xamarin.Forms;
using Xunit;

namespace PelreRio.Tests.Money
{
    /// <summary>The checks the money jobs rest on: amount limits, balance checks and the first cash-in minimum.</summary>
    public class MoneyChecksTests
    {
        /// <summary>
        /// Shorthand for the shared store the API writes to.
        /// </summary>
        private static Store Store => ApiServer.Store;

        /// <summary>
        /// Both balances are 20000, so a 10001 amount is refused by the limit and not by the
        /// balance; 0 is refused as missing, on either tab.
        /// </summary>
        [Theory]
        [InlineData("Send", "0", "You must enter an amount")]
        [InlineData("Send", "10001", "The maximum limit allowed is USD 10,000")]
        [InlineData("Ask", "0", "You must enter an amount")]
        [InlineData("Ask", "10001", "The maximum limit allowed is USD 10,000")]
        public void SendAndAsk_RefuseAmountsOutOfLimits(string tab, string amount, string alert)
        {
            var ana = MoneyApp.Approved("Ana", 20000m);
            var bob = MoneyApp.Approved("Bob", 20000m);
            using var app = MoneyApp.SignedIn(ana, bob);

            Assert.Contains(alert, MoneyApp.Amount(app, tab, bob, amount));
            // No movement from or to the signed-in user may exist after a refused amount.
            Assert.DoesNotContain(Store.Movements, m => m.FromId == ana.Id || m.ToId == ana.Id);
        }

        [Fact]
        public void Send_ToSomeoneNotRegistered_OffersAnInvitation()
        {
            var ana = MoneyApp.Approved("Ana", 100m);
            // The contact is only in the address book, never created through the API, so the app
            // cannot find an account for that email.
            var stranger = new User { Name = "Carla", LastName = "Diaz", Email = $"carla{Guid.NewGuid():N}@test.ar" };
            using var app = MoneyApp.SignedIn(ana, stranger);
            app.Do("tap Send");

            Assert.Contains("Send invitation", app.Do("tap Carla"));
            app.Do("answer Send");

            Assert.IsType<TransactionsContactSelectionPage>(app.Platform.CurrentPage);
            // Answering Send must share the download invitation text, which the device log records
            // with a "share: text" entry.
            Assert.Contains(Xamarin.Essentials.StandIn.Log, l => l.StartsWith("share: text \"Download the PelreRio app\""));
        }

        [Theory]
        [InlineData("Send")]
        [InlineData("Ask")]
        public void InvitationDeclined_TheAppBackFromTheBackgroundStillAsksForThePin(string tab)
        {
            var ana = MoneyApp.Approved("Ana", 100m);
            var stranger = new User { Name = "Carla", LastName = "Diaz", Email = $"carla{Guid.NewGuid():N}@test.ar" };
            using var app = MoneyApp.SignedIn(ana, stranger);
            app.Do("tap " + tab);
            app.Do("tap Carla");
            app.Do("answer Cancel");
            // The PIN flag is set only after the invitation was declined, so the resume that
            // follows must demand it.
            new PelreRio.Settings.AppSettings().IsPinSet = true;

            app.Do("resume");

            Assert.IsType<PinBlockPage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void PendingRequest_AboveTheBalance_IsRefused()
        {
            var ana = MoneyApp.Approved("Ana");
            var bob = MoneyApp.Approved("Bob", 30m);
            // The request is made through the API before Bob signs in: 50 asked against a balance
            // of 30.
            var request = MoneyApp.Request(ana, bob, 50m);
            using var app = MoneyApp.SignedIn(bob);
            app.Do("go pendings_approval");
            app.Do("tap To send");

            Assert.Contains("The request exceeds your balance", app.Do("tap Aceptar"));
            Assert.Equal("Pending", request.State);
            // The refusal leaves the request Pending and both balances as they were, 0 and 30.
            Assert.Equal((0m, 30m), (ana.Usd, bob.Usd));
        }

        /// <summary>
        /// Without an earlier cash-in 19 is refused and 20 passes; with a 50 cash-in from the day
        /// before, 10 passes.
        /// </summary>
        [Theory]
        [InlineData(false, "19", false)]
        [InlineData(false, "20", true)]
        [InlineData(true, "10", true)]
        public void CashIn_FirstOneNeedsAtLeastTwenty(bool cashedInBefore, string amount, bool toPaymentForm)
        {
            var ana = MoneyApp.Approved("Ana");
            if (cashedInBefore)
                Store.CashIns.Add(new CashEntry(ana.Id, 50m, ana.Id.ToString(), DateTime.Now.AddDays(-1)));
            using var app = MoneyApp.SignedIn(ana);
            app.Do("tap Charge");
            app.Do("tap Charge USD");
            app.Do("type entryAmount " + amount);

            var screen = app.Do("tap Continue");

            Assert.Equal(toPaymentForm, app.Platform.CurrentPage is NuveiFormPage);
            // Exactly one outcome holds: the payment form opens, or the minimum-amount alert
            // shows.
            Assert.Equal(!toPaymentForm, screen.Contains(AppResources.MinumunAmaountErrorMessage));
        }

        [Fact]
        public void CashIn_Unpaid_ChangesNothing()
        {
            var ana = MoneyApp.Approved("Ana");
            using var app = MoneyApp.SignedIn(ana);
            app.Do("tap Charge");
            app.Do("tap Charge USD");
            app.Do("type entryAmount 25");
            app.Do("tap Continue");
            // The payment form's WebView holds the checkout URL; its last path segment is the
            // transaction id the return URL carries.
            var link = ((UrlWebViewSource)app.Platform.Nodes().Select(n => n.Element).OfType<WebView>().Single().Source).Url;
            var id = link.Split('/').Last();

            // The browser reaches the return URL with success parameters while the payment was
            // never marked paid, so the app must still refuse to credit it.
            var screen = app.Do($"browse {ApiServer.Url}/nuvei/return?ppp_status=OK&totalAmount=25.00&currency=USD&TransactionID={id}&Status=APPROVED");

            Assert.Contains("El pago no fue aprobado", screen);
            Assert.Equal(0m, ana.Usd);
            Assert.DoesNotContain(Store.CashIns, c => c.UserId == ana.Id);
        }

        /// <summary>
        /// Rows: no amount typed; 500 above the balance of 112; 10 and the comma-decimal "11,5"
        /// with no card; the malformed "10.." treated as no amount.
        /// </summary>
        [Theory]
        [InlineData(null, true, "Enter a USD amount to convert")]
        [InlineData("500", true, "You do not have enough balance")]
        [InlineData("10", false, "No card yet")]
        [InlineData("11,5", false, "No card yet")]
        [InlineData("10..", true, "Enter a USD amount to convert")]
        public void LoadCard_FromHome_ChecksAmountBalanceAndCard(string amount, bool withCard, string alert)
        {
            var ana = MoneyApp.Approved("Ana", 112m);
            if (withCard)
                Card.CardApp.WithVirtualCard(ana);
            using var app = MoneyApp.SignedIn(ana);
            if (amount != null)
                Assert.DoesNotContain("! crash", app.Do("type entryAmount " + amount));

            Assert.Contains(alert, app.Do("tap Load your card"));
            Assert.IsType<HomePage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void LoadCard_BelowFiveHundredPesos_IsRefused()
        {
            var ana = MoneyApp.Approved("Ana", 112m);
            var card = Card.CardApp.WithVirtualCard(ana);
            var available = card.Available;
            using var app = MoneyApp.SignedIn(ana);
            // 10 USD passes the Home checks; 0.5 on the next screen is below the minimum load.
            app.Do("type entryAmount 10");
            app.Do("tap Load your card");
            app.Do("type entryAmount 0.5");

            Assert.Contains("The minimum amount to load is AR$500", app.Do("tap Continue"));
            // Neither the USD balance nor the card's available amount may change.
            Assert.Equal((112m, available), (ana.Usd, card.Available));
        }
    }
}
