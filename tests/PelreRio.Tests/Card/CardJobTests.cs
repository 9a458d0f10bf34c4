/*
 * Each test makes its own approved user through CardApp, arranges anything the app must find at
 * start before signing in (an order, a physical card, a virtual card, card entries), then drives
 * the card screens with text commands to app.Do. It checks the screen text the command returns,
 * the page now shown, and the card, order or user records in ApiServer.Store. State assertions
 * re-read fields of objects fetched before the taps, so they rely on the API updating those same
 * store objects.
 */
using System;
using System.Linq;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using PelreRio.ViewModels.Card;
using PelreRio.Views;
using PelreRio.Views.Card.Pin;
using PelreRioApi;
using Xunit;

namespace PelreRio.Tests.Card
{
    /// <summary>The card jobs, each from the signed-in app's card screens to the card's state on the API stand-in.</summary>
    public class CardJobTests
    {
        /// <summary>
        /// A refused code must come first: the user's CardId staying null proves the wrong code
        /// created no card, before the valid code creates one.
        /// </summary>
        [Fact]
        public void VirtualCard_WithAPromotionalCode_IsCreatedAndShown()
        {
            var user = CardApp.ApprovedUser();
            using var app = CardApp.SignedIn(user);

            app.Do("go //main/requestcard_home");
            app.Do("tap " + AppResources.RequesVirtualCard);
            // The two btnYes taps answer two successive confirmation prompts before the
            // promotional code screen.
            app.Do("tap btnYes");
            app.Do("tap btnYes");
            app.Do("type promotionalCodeEntry NOPE");
            Assert.Contains("Codigo incorrecto", app.Do("tap Validate"));
            Assert.Null(user.CardId);

            app.Do("type promotionalCodeEntry RIO2024");
            app.Do("tap Validate");

            var card = CardApp.CardOf(user);
            Assert.True(card.Virtual);
            Assert.Equal("RIO2024", card.PromotionCode);
            Assert.IsType<CardDetailsPage>(app.Platform.CurrentPage);
            // Substring(12) takes the PAN from its thirteenth character on, which is the last four
            // digits for a sixteen-digit number; tapping cardData must show it.
            Assert.Contains(card.Pan.Substring(12), app.Do("tap cardData"));
        }

        /// <summary>
        /// The delivery-hours check reads the device clock (DateTime.Now), which nothing can set: out of hours the app
        /// refuses, and the order form is then opened by its route; within hours the device stand-in's location
        /// (CABA, "Comuna 1") passes the range check and the app opens it.
        /// </summary>
        [Fact]
        public void DeliveryOrder_IsCreatedFollowedAndDelivered()
        {
            var user = CardApp.ApprovedUser();
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/requestcard_home");
            var screen = app.Do("tap " + AppResources.RequestYourLAtinCard);
            // The test asks the view model's own hour check, so its expectation follows the same
            // device clock the app read when the button was tapped.
            if (RequestCardViewModel.IsOutOfHours())
            {
                Assert.Contains(AppResources.OutOfDeliverHour, screen);
                app.Do("tap Ok");
                app.Do("go create_shipping_order");
            }
            // Both branches must end on the order form, whether the app opened it or the route
            // did.
            Assert.IsType<CreateShippingOrderPage>(app.Platform.CurrentPage);

            app.Do("type \"City mandatory\" Buenos Aires");
            app.Do("type \"Street mandatory\" Corrientes");
            app.Do("type \"Height mandatory\" 1200");
            app.Do("tap Create order");
            // The form asks for confirmation; the screen returned after answering is the status
            // page, which must show the order's LocationUrl.
            screen = app.Do("answer Confirm");

            // Single also proves that creating and confirming made exactly one order for this
            // user.
            var order = ApiServer.Store.Orders.Single(o => o.UserId == user.Id);
            // Street and height are typed separately, so the stored street "Corrientes 1200" shows
            // the form joins them with a space.
            Assert.Equal(("Confirmed", "Corrientes 1200", "Buenos Aires"), (order.Status, order.AddressStreet, order.City));
            Assert.IsType<ShippingOrderStatusPage>(app.Platform.CurrentPage);
            Assert.Contains(order.LocationUrl, screen);

            // Confirming receipt must mark the order Delivered and move the user on to linking the
            // delivered card.
            app.Do("tap I received my order");
            app.Do("tap btnYes");
            Assert.Equal("Delivered", order.Status);
            Assert.IsType<LinkYourCardPage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void DeliveryOrder_IsCancelled()
        {
            var user = CardApp.ApprovedUser();
            // The order is created through the API before sign-in and left undelivered, so the
            // request-card home offers to cancel it.
            var order = CardApp.Order(user, delivered: false);
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/requestcard_home");

            app.Do("tap Cancel order");
            app.Do("tap btnYes");

            // The cancel taps must change the same order object to CanceledByUser and return to
            // Home.
            Assert.Equal("CanceledByUser", order.Status);
            Assert.IsType<HomePage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void PhysicalCard_IsLinked()
        {
            var user = CardApp.ApprovedUser();
            // The PAN and fourth-line code come from the issuer's test endpoint before the app
            // starts, so the link form has a real unnamed card to claim.
            var (pan, code) = CardApp.UnnamedCard();
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/requestcard_home");
            app.Do("tap Link your card");
            // The help route is visited and left with back before the promotional code is entered.
            app.Do("go help");
            app.Do("back");
            app.Do("tap " + AppResources.DoYouHaveAPromotionalCode);
            app.Do("type promotionalCodeEntry RIO2024");
            app.Do("tap Validate");

            app.Do("type \"Card number\" " + pan);
            app.Do("type \"Fourth line code\" " + code);
            app.Do("tap Link");
            app.Do("tap btnYes");

            var card = CardApp.CardOf(user);
            // The linked card must carry the typed PAN, be physical rather than virtual, belong to
            // this user and keep the code validated before the card data was typed.
            Assert.Equal((pan, false, user.Id, "RIO2024"), (card.Pan, card.Virtual, card.UserId, card.PromotionCode));
            Assert.IsType<GeneratePinPage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void CardDetails_ShowTheNumbers_PauseAndResume()
        {
            var user = CardApp.ApprovedUser();
            // WithVirtualCard issues the card and sets user.CardId before sign-in, so the
            // card-detail route has a card to show.
            var card = CardApp.WithVirtualCard(user);
            using var app = CardApp.SignedIn(user);

            var screen = app.Do("go //main/card_detail_home");
            Assert.IsType<CardDetailsPage>(app.Platform.CurrentPage);
            // The first four PAN digits stay hidden until cardData is tapped, and the reveal also
            // shows the CVV2.
            Assert.DoesNotContain(card.Pan.Substring(0, 4), screen);
            screen = app.Do("tap cardData");
            Assert.Contains(card.Pan.Substring(0, 4), screen);
            Assert.Contains(card.Cvv2, screen);

            // The first tap turns the switch on and suspends the card; the second tap must restore
            // ACTIVE.
            Assert.Contains("[switch pauseSwitch] on", app.Do("tap pauseSwitch"));
            Assert.Equal("SUSPENDED", card.State);
            app.Do("tap pauseSwitch");
            Assert.Equal("ACTIVE", card.State);
        }

        [Fact]
        public void Movements_OfTheCurrentMonth()
        {
            var user = CardApp.ApprovedUser();
            var card = CardApp.WithVirtualCard(user);
            card.Entries.Add(new CardEntry(DateTime.Now, "Kiosco Sol", 1500m, "PURCHASE", "032"));
            // One entry is dated now and one a month earlier; only the current month's entry may
            // appear.
            card.Entries.Add(new CardEntry(DateTime.Now.AddMonths(-1), "Farmacia Vieja", 10m, "PURCHASE", "032"));
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/card_detail_home");

            var screen = app.Do("tap Movements");

            Assert.IsType<MovementsPage>(app.Platform.CurrentPage);
            Assert.Contains("Kiosco Sol", screen);
            Assert.DoesNotContain("Farmacia Vieja", screen);
        }

        [Fact]
        public void LostOrStolen_BlocksTheCard()
        {
            var user = CardApp.ApprovedUser();
            var card = CardApp.WithVirtualCard(user);
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/card_detail_home");

            app.Do("tap Lost");
            app.Do("tap Stole");
            // Lost, then Stole, then the confirmation; the reported-card text must be on screen
            // before Ok dismisses it.
            app.Do("tap btnYes");
            Assert.Contains(AppResources.CardReportedDescription, app.Do("show"));
            app.Do("tap Ok");

            Assert.Equal("BLOCKED", card.State);
            // Blocking also clears the user's CardId, so the app returns to Home without a card.
            Assert.Null(user.CardId);
            Assert.IsType<HomePage>(app.Platform.CurrentPage);
        }

        [Fact]
        public void CardPin_ShortRefused_ValidAccepted()
        {
            var user = CardApp.ApprovedUser();
            var card = CardApp.WithVirtualCard(user);
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/card_detail_home");
            app.Do("tap Change pin");

            // A two-digit PIN must be refused with an alert and nothing stored; Ok dismisses the
            // alert before the retry.
            app.Do("type pinEntry 12");
            Assert.Contains("You must enter a valid pin", app.Do("tap Continue"));
            Assert.Null(card.Pin);
            app.Do("tap Ok");
            app.Do("type pinEntry 1234");
            Assert.Contains(AppResources.SetPinOkeyTittle, app.Do("tap Continue"));
            // A four-digit PIN is accepted, stored on the card and answered with the success view.
            Assert.Equal("1234", card.Pin);

            // Continue on the success view only leaves: the PIN is not sent again.
            card.Pin = null;
            app.Do("tap Continue");
            // Because the PIN was cleared just before, a null here shows the second Continue sent
            // nothing.
            Assert.Null(card.Pin);
            Assert.IsType<CardDetailsPage>(app.Platform.CurrentPage);
        }
    }
}
