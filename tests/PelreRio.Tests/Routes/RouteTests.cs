using PelreRio.Languages;
using PelreRio.Tests.Support;
using PelreRioApi;
using Xunit;

namespace PelreRio.Tests.Routes
{
    /// <summary>
    /// Screens that only their route opens, each opened by it (with the query values its page reads) in the app signed
    /// in on home.
    /// </summary>
    public class RouteTests
    {
        /// <summary>
        /// The signed-in root. Pushed routes are appended to it, as in
        /// //main/home/operation_status.
        /// </summary>
        private const string Home = "//main/home";

        [Fact]
        public void OperationStatus_ShowsTheFailure_AndGoesHome()
        {
            var user = RouteApp.UserWithCard();
            using var app = RouteApp.SignedIn(user);

            // operationType=Fail makes the status page show the failure text and a Modify data
            // button.
            var screen = app.Do("go operation_status?operationType=Fail");
            Assert.Contains("Something went wrong", screen);
            Assert.Contains("[button] Modify data", screen);

            // Back leaves the app on the status page, and only Modify data returns home.
            app.Do("back");
            Assert.Equal(Home + "/operation_status", app.Location);
            app.Do("tap Modify data");
            Assert.Equal(Home, app.Location);
        }

        [Fact]
        public void CashInStatus_ShowsTheAmount_AndGoesHome()
        {
            var user = RouteApp.UserWithCard();
            using var app = RouteApp.SignedIn(user);

            // The amount from the query appears in the message as given, 150.5.
            Assert.Contains("Your 150.5 upload to your account was successful", app.Do("go cashin_status?amount=150.5"));
            app.Do("tap Back to top");
            Assert.Equal(Home, app.Location);
        }

        [Fact]
        public void CashInCommission_LoadsTheCard_AndShowsTheStatus()
        {
            var user = RouteApp.UserWithCard(usd: 500m);
            using var app = RouteApp.SignedIn(user);

            // With 100 in the query the page shows $846.30, and confirming goes on to the card
            // status page.
            var screen = app.Do("go cashin_commission_status?amount=100");
            Assert.Contains("$846.30", screen);
            screen = app.Do("tap Confirm");

            Assert.Equal(Home + "/cashin_commission_status/cashin_card_status", app.Location);
            Assert.Contains("Your 7616.70 upload to your card was successful", screen);
            // The dollar balance drops by the 100 moved, from 500 to 400. The card gains exactly
            // the 7616.70 the message states.
            Assert.Equal(400m, user.Usd);
            Assert.Equal(7616.70m, Card.CardApp.CardOf(user).Available);
            app.Do("tap Back to top");
            Assert.Equal(Home, app.Location);
        }

        [Fact]
        public void CashInCommission_WithoutTheDollars_StaysWithTheError()
        {
            // Only 50 dollars are available against a 100 request. Confirming shows the
            // insufficient-balance error, the location keeps the commission route, and neither the
            // balance nor the card changes.
            var user = RouteApp.UserWithCard(usd: 50m);
            using var app = RouteApp.SignedIn(user);

            app.Do("go cashin_commission_status?amount=100");
            var screen = app.Do("tap Confirm");

            Assert.Contains("saldo insuficiente", screen);
            Assert.Contains("/cashin_commission_status/", app.Location);
            Assert.Equal(50m, user.Usd);
            Assert.Equal(0m, Card.CardApp.CardOf(user).Available);
        }

        [Fact]
        public void MacroPayment_EmptyForm_ShowsTheRequiredFields()
        {
            var user = RouteApp.UserWithCard();
            using var app = RouteApp.SignedIn(user);

            // The query amount uses a dot for thousands and a comma for decimals. An approved
            // payment of 1.500,00 credits 1500.00.
            app.Do("go insert_card_payment?Amount=1.500,00");
            var screen = app.Do("tap " + AppResources.ConfirmRecharge);

            Assert.Contains("El campo número de tarjeta es requerido", screen);
            Assert.Contains("El campo marca de tarjeta es requerido", screen);
            // Empty fields are reported on the form itself, with no dialog opened.
            Assert.DoesNotContain("dialog:", screen);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MacroPayment_CreditsTheCard_OnlyWhenTheGatewayApproves(bool approved)
        {
            var user = RouteApp.UserWithCard();
            using var app = RouteApp.SignedIn(user);
            if (approved)
                RouteApp.ApproveNextMacroPayment(user);

            app.Do("go insert_card_payment?Amount=1.500,00");
            // Fills every field of the card form, answers the dialog with Si, and then confirms
            // the recharge.
            foreach (var command in new[]
            {
                "type \"Card number\" 4111111111111111", "type Type VISA", "type \"Due date\" 12/28", "type \"Security code\" 123",
                "type \"Card holder name\" ANA PEREZ", "type \"Owners document\" 30111222", "type Email ana@test.ar",
                "type 31/12/2022 15/05/1990", "answer Si", "tap " + AppResources.ConfirmRecharge,
            })
                app.Do(command);

            if (approved)
            {
                Assert.Equal(Home + "/insert_card_payment/successful_payment", app.Location);
                Assert.Equal(1500.00m, Card.CardApp.CardOf(user).Available);
                app.Do("tap Go to home");
                Assert.Equal(Home, app.Location);
            }
            else
            {
                // Without approval the app stays on the payment form and the card is not credited.
                Assert.Equal(Home + "/insert_card_payment", app.Location);
                Assert.Equal(0m, Card.CardApp.CardOf(user).Available);
            }
        }

        [Fact]
        public void ConfirmShippingOrder_WithTheOrderConfirmed_ShowsItsStatus()
        {
            var user = RouteApp.UserWithCard();
            // The order is seeded as Confirmed before the app starts, with an Id of 90000 plus the
            // user's Id (90007 for user 7).
            ApiServer.Store.Orders.Add(new ShippingOrder { Id = 90000 + user.Id, UserId = user.Id, Status = "Confirmed", LocationUrl = ApiServer.Url + "/delivery/track/1" });
            using var app = RouteApp.SignedIn(user);

            app.Do("go confirm_shipping_order");

            // With a confirmed order, opening confirm_shipping_order goes on by itself to
            // shipping_order_status.
            Assert.Equal(Home + "/confirm_shipping_order/shipping_order_status", app.Location);
        }

        [Fact]
        public void OnBoardingRejected_GoesToTheCurrentOperation()
        {
            var user = RouteApp.UserWithCard();
            using var app = RouteApp.SignedIn(user);

            // The rejected screen shows its apology, and its Home button returns the app to home.
            Assert.Contains("We are sorry", app.Do("go onboarding_rejected"));
            app.Do("tap Home");

            Assert.Equal(Home, app.Location);
        }
    }
}
