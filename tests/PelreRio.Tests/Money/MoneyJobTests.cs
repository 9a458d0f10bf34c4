/*
 * Runs the money features from a signed-in app against ApiServer's store. It covers the home
 * screen, the purchase disclaimer and update prompt, sending, asking for and approving money,
 * cash-in by card, loading the card, activity and notifications. Each test makes its own users
 * through MoneyApp and often moves money through the API first. It then drives the app with host
 * commands and checks the page, the view model, and the users' balances and movements in the
 * store.
 */
using System;
using System.IO;
using System.Linq;
using PelreRio.Enums;
using PelreRio.Repositories;
using PelreRio.Tests.Support;
using PelreRio.ViewModels;
using PelreRio.ViewModels.Activity;
using PelreRio.Views;
using PelreRio.Views.Benefits;
using PelreRio.Views.Popups;
using PelreRioApi;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace PelreRio.Tests.Money
{
    /// <summary>The money jobs, each from the signed-in app to the balances, movements and screens on the API stand-in.</summary>
    public class MoneyJobTests
    {
        /// <summary>
        /// Shorthand for the API's store, read directly to check what the app's calls left there.
        /// </summary>
        private static Store Store => ApiServer.Store;

        [Fact]
        public void Home_ShowsBalancesLastMovementsAndSetsTheCardTab()
        {
            var ana = MoneyApp.Approved("Ana", 40m);
            var bob = MoneyApp.Approved("Bob", 50m);
            // Bob's 10 arrives as 9.85, so Ana's 40 becomes 49.85.
            MoneyApp.Send(bob, ana, 10m);
            using var app = MoneyApp.SignedIn(ana);
            app.Do("show");

            Assert.Equal("//main/home", app.Location);
            var vm = Assert.IsType<HomeViewModel>(app.ViewModel);
            Assert.Equal(49.85m, vm.Amount_USD);
            var received = Assert.Single(vm.UserTransactions);
            Assert.Equal((bob.FullName, 9.85m, MovementType.TransferReceived), (received.UserToName, received.Amount, received.MovementType));
            // Loading home is expected to have stored the approved user's onboarding status.
            Assert.Equal("Passed", Preferences.Get("OnBoardingStatus", ""));
            // The last tab of the shell's current item is the card tab; with no card issued it has
            // to point at requestcard_home.
            var cardTab = ((Shell)Application.Current.MainPage).CurrentItem.Items.Last();
            Assert.Equal("requestcard_home", cardTab.CurrentItem.Route);
        }

        [Theory]
        [InlineData("Card", typeof(RequestCardPage))]
        [InlineData("Benefits club", typeof(BenefitsCategoryPage))]
        public void HomeLinks_ReachTheirPages(string link, Type page)
        {
            using var app = MoneyApp.SignedIn(MoneyApp.Approved("Ana"));
            app.Do("tap " + link);
            Assert.IsType(page, app.Platform.CurrentPage);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PurchaseDisclaimer_AcceptedOrTheAppCloses(bool accept)
        {
            // The disclaimer preference is set to false so the popup shows on start.
            using var app = MoneyApp.Start(MoneyApp.Approved("Ana"), () => Preferences.Set("PurchaseDisclamerAcepted", false));
            Assert.IsType<PurchasesDisclaimerPopUpPage>(app.Platform.CurrentPage);

            if (accept)
            {
                app.Do("tap TermsCheckBox");
                app.Do("tap Accept");
            }
            else
            {
                // Declining by back still leaves the home page underneath, but the log must show
                // the app closed and the preference stays false.
                app.Do("back");
            }

            Assert.IsType<HomePage>(app.Platform.CurrentPage);
            Assert.Equal(accept, Preferences.Get("PurchaseDisclamerAcepted", false));
            Assert.Equal(!accept, StandIn.Log.Contains("app: closed"));
        }

        /// <summary>
        /// Rows: a forced update answered with Go to store opens the store and closes the app. An
        /// optional one answered with Ir a la tienda only opens the store. The 1.0.0 forced row
        /// shows no prompt, so nothing is answered and neither happens.
        /// </summary>
        [Theory]
        [InlineData("{\"RequestedVersion\":\"2.0.0\",\"ForceUpdate\":true}", "Go to store", true, true)]
        [InlineData("{\"RequestedVersion\":\"1.0.1\",\"ShowNewVersion\":true}", "Ir a la tienda", true, false)]
        [InlineData("{\"RequestedVersion\":\"1.0.0\",\"ForceUpdate\":true}", null, false, false)]
        public void UpdatePrompt_FromRemoteConfig(string remoteConfig, string answer, bool toStore, bool closed)
        {
            // The remote config is read from a process-wide environment variable, so finally
            // clears it even when an assertion fails. The session is disposed first, at the end of
            // the try block.
            try
            {
                using var app = MoneyApp.Start(MoneyApp.Approved("Ana"), () => Environment.SetEnvironmentVariable("PELRERIO_REMOTE_CONFIG", remoteConfig));
                if (answer != null)
                    app.Do("answer " + answer);

                Assert.Equal(toStore, StandIn.Log.Any(l => l.StartsWith("launcher: https://play.google.com/")));
                Assert.Equal(closed, StandIn.Log.Contains("app: closed"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PELRERIO_REMOTE_CONFIG", null);
            }
        }

        [Fact]
        public void SendMoney_ToAContact()
        {
            var ana = MoneyApp.Approved("Ana", 100m);
            var bob = MoneyApp.Approved("Bob");
            using var app = MoneyApp.SignedIn(ana, bob);

            MoneyApp.Amount(app, "Send", bob, "10");
            Assert.IsType<TransactionsCommissionPage>(app.Platform.CurrentPage);
            app.Do("tap Continue");

            Assert.IsType<TransactionsSuccessPage>(app.Platform.CurrentPage);
            // Ana pays the full 10 and Bob receives 9.85, while the movement records the 10 sent.
            Assert.Equal((90m, 9.85m), (ana.Usd, bob.Usd));
            Assert.Single(Store.Movements, m => m.FromId == ana.Id && m.ToId == bob.Id && m.State == "Done" && m.Amount == 10m);
        }

        [Fact]
        public void TransferReceipt_IsSharedAsAPdf()
        {
            var ana = MoneyApp.Approved("Ana", 100m);
            var bob = MoneyApp.Approved("Bob");
            using var app = MoneyApp.SignedIn(ana, bob);
            MoneyApp.Amount(app, "Send", bob, "10");
            app.Do("tap Continue");

            app.Do("tap Generate voucher");
            Assert.IsType<TransactionsReceiptPage>(app.Platform.CurrentPage);
            app.Do("tap Send");

            var movement = Store.Movements.Single(m => m.FromId == ana.Id);
            var file = Assert.IsType<ShareFileRequest>(StandIn.LastShare).File.FullPath;
            // The PDF is named after the movement's reference code, and its first four bytes must
            // be the %PDF header that PDF files start with.
            Assert.Equal(movement.ReferenceCode + ".pdf", Path.GetFileName(file));
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));
        }

        [Fact]
        public void RequestMoney_FromAContact()
        {
            var ana = MoneyApp.Approved("Ana");
            var bob = MoneyApp.Approved("Bob", 30m);
            using var app = MoneyApp.SignedIn(ana, bob);

            MoneyApp.Amount(app, "Ask", bob, "12");

            Assert.IsType<TransactionsAskSuccessPage>(app.Platform.CurrentPage);
            var request = Store.Movements.Single(m => m.ToId == ana.Id);
            // A request is stored as a pending movement from the payer to the requester with type
            // id 3, and no balance changes until it is answered.
            Assert.Equal((bob.Id, 12m, 3, "Pending"), (request.FromId, request.Amount, request.MovementTypeId, request.State));
            Assert.Equal((0m, 30m), (ana.Usd, bob.Usd));
        }

        [Fact]
        public void PendingRequests_AreApprovedOrRejected()
        {
            var ana = MoneyApp.Approved("Ana");
            var bob = MoneyApp.Approved("Bob", 30m);
            var approved = MoneyApp.Request(ana, bob, 12m);
            var rejected = MoneyApp.Request(ana, bob, 5m);
            using var app = MoneyApp.SignedIn(bob);

            app.Do("tap Pending approval");
            Assert.IsType<TransactionsPendingApprovalPage>(app.Platform.CurrentPage);
            app.Do("tap To send");
            app.Do("tap Rechazar");
            app.Do("tap Aceptar");

            // The 12 request ends Accepted and the 5 one Rejected. The accepted amount moves
            // whole, leaving Bob 30 - 12 = 18 and Ana 12, with no deduction as on a transfer.
            Assert.Equal(("Accepted", "Rejected"), (approved.State, rejected.State));
            Assert.Equal((12m, 18m), (ana.Usd, bob.Usd));
        }

        [Fact]
        public void CashIn_WithACard_RaisesTheBalanceOncePaid()
        {
            var ana = MoneyApp.Approved("Ana");
            using var app = MoneyApp.SignedIn(ana);
            app.Do("tap Charge");
            app.Do("tap Charge USD");
            app.Do("type entryAmount 25");
            app.Do("tap Continue");

            Assert.IsType<NuveiFormPage>(app.Platform.CurrentPage);
            // The payment link is the Url of the one WebView on the form, expected to point at the
            // API's checkout path.
            var link = ((UrlWebViewSource)app.Platform.Nodes().Select(n => n.Element).OfType<WebView>().Single().Source).Url;
            Assert.StartsWith(ApiServer.Url + "/nuvei/checkout/", link);
            app.Do("browse " + link);
            // Opening the checkout alone credits nothing.
            Assert.Equal(0m, ana.Usd);

            // MarkPaid approves the payment and returns the URL the form goes to next; browsing it
            // reaches the success page and credits the 25.
            app.Do("browse " + MoneyApp.MarkPaid(link));

            Assert.IsType<NuveiSuccessPage>(app.Platform.CurrentPage);
            Assert.Equal(25m, ana.Usd);
            Assert.Single(Store.CashIns, c => c.UserId == ana.Id && c.Amount == 25m);
        }

        [Fact]
        public void LoadCard_ConvertsUsdToArs()
        {
            var ana = MoneyApp.Approved("Ana", 112m);
            var card = Card.CardApp.WithVirtualCard(ana);
            // The card's balance is read before loading so the rise can be checked.
            var available = card.Available;
            using var app = MoneyApp.SignedIn(ana);

            app.Do("type entryAmount 10");
            app.Do("tap Load your card");
            Assert.IsType<CashInCardAmountPage>(app.Platform.CurrentPage);
            app.Do("tap Continue");
            app.Do("answer Yes");

            Assert.IsType<MacroSuccessPage>(app.Platform.CurrentPage);
            // 10 USD leaves Ana at 112 - 10 = 102 and adds 10000 to the card, the 1000 to 1
            // conversion the test expects.
            Assert.Equal((102m, available + 10000m), (ana.Usd, card.Available));
        }

        [Fact]
        public void Activity_ListsAllReceivedAndSent()
        {
            var ana = MoneyApp.Approved("Ana", 100m);
            var bob = MoneyApp.Approved("Bob", 100m);
            MoneyApp.Send(ana, bob, 10m);
            MoneyApp.Send(bob, ana, 20m);
            // A cash-in dated yesterday adds a third entry. Ana has two received (the 20 from Bob
            // and the cash-in) and one sent (the 10 to Bob), hence 3, 2 and 1.
            Store.CashIns.Add(new CashEntry(ana.Id, 100m, ana.Id.ToString(), DateTime.Now.AddDays(-1)));
            using var app = MoneyApp.SignedIn(ana);

            app.Do("tap See more");
            var vm = Assert.IsType<ActivityViewModel>(app.ViewModel);
            Assert.Equal((3, 2, 1), (vm.AllTransactions.Count, vm.ReceivedTransactions.Count, vm.SentTransactions.Count));
            Assert.Contains("Bob Perez", app.Do("tap Sent"));

            // With the graphs on, the test expects two chart entries across the three movements
            // and a single sent entry of value 1.
            app.Do("tap graphIcon");
            Assert.True(vm.ShowGraphs);
            Assert.Equal(2, vm.AllTransactionsChartEntries.Count);
            Assert.Equal(1f, Assert.Single(vm.SentTransactionsChartEntries).Value);
        }

        [Fact]
        public void Notifications_AreListedCachedAndMarkedRead()
        {
            var ana = MoneyApp.Approved("Ana");
            var bob = MoneyApp.Approved("Bob", 50m);
            MoneyApp.Send(bob, ana, 10m);
            // The last movement is Bob's transfer, whose reference code the notification has to
            // carry.
            var operation = Store.Movements.Last().ReferenceCode;
            using var app = MoneyApp.SignedIn(ana);

            app.Do("tap Notifications");
            Assert.IsType<NotificationsPage>(app.Platform.CurrentPage);
            app.Do("tap Recibiste dinero");

            Assert.IsType<NotificationDataPopupPage>(app.Platform.CurrentPage);
            // The repository's cache, read after the popup opens, must hold that notification
            // marked as read.
            var cached = TypeLocator.Resolve<INotificationsRepository>().GetAllNotificationsAsync().Result;
            Assert.Contains(cached, n => n.OperationNumber == operation && n.Readed);
        }
    }
}
