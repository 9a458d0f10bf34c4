/*
 * Signs in a card holder with CardApp and checks that the card flows refuse bad input before
 * anything reaches the API store. The flows covered are delivery ordering by hours, permission and
 * area, the order form, linking an unnamed card and pausing a blocked card. Permission and
 * geocoded area are set on StandIn after the session starts and before navigating. Orders and
 * cards are placed in the store before the start when the first screen depends on them.
 */
using System;
using System.Linq;
using PelreRio.Languages;
using PelreRio.Tests.Support;
using PelreRio.ViewModels.Card;
using PelreRio.Views;
using Xamarin.Essentials;
using Xunit;

namespace PelreRio.Tests.Card
{
    /// <summary>The checks the card jobs rest on: delivery conditions and form, card linking, pause refused.</summary>
    public class CardChecksTests
    {
        /// <summary>
        /// Permission and reverse-geocoded area come from the device stand-in. The delivery-hours check runs first on the
        /// device clock, which a test cannot set: out of hours every case gets OutOfDeliverHour (today's branch).
        /// </summary>
        [Theory]
        [InlineData(PermissionStatus.Denied, "Comuna 1", "Denaied permission")]
        [InlineData(PermissionStatus.Granted, "Vicente López", "Outside the delivery area")]
        [InlineData(PermissionStatus.Granted, "Comuna 14", null)]
        public void DeliveryOrder_NeedsHoursLocationPermissionAndCABA(PermissionStatus permission, string area, string refusal)
        {
            var user = CardApp.ApprovedUser();
            using var app = CardApp.SignedIn(user);
            StandIn.SetPermission<Permissions.LocationWhenInUse>(permission);
            StandIn.Placemarks.Single().SubAdminArea = area;
            app.Do("go //main/requestcard_home");

            var screen = app.Do("tap " + AppResources.RequestYourLAtinCard);

            // The clock check cannot be bypassed, so outside delivery hours the expected text
            // becomes OutOfDeliverHour whatever the row says.
            if (RequestCardViewModel.IsOutOfHours())
                refusal = AppResources.OutOfDeliverHour;
            // A null refusal means every check passed and the order form opened.
            if (refusal == null)
                Assert.IsType<CreateShippingOrderPage>(app.Platform.CurrentPage);
            else
                Assert.Contains(refusal, screen);
        }

        [Fact]
        public void DeliveryOrder_NeedsCityStreetAndNumber()
        {
            var user = CardApp.ApprovedUser();
            using var app = CardApp.SignedIn(user);
            app.Do("go create_shipping_order");
            // Typing nothing into Email* leaves it empty, so Create order has to report all four
            // required fields.
            app.Do("type Email*");

            var screen = app.Do("tap Create order");

            foreach (var message in new[] { "email", "ciudad", "calle", "altura" })
                Assert.Contains($"El campo {message} es requerido", screen);
            Assert.DoesNotContain(ApiServer.Store.Orders, o => o.UserId == user.Id);
        }

        [Theory]
        [InlineData(false, typeof(ShippingOrderStatusPage))]
        [InlineData(true, typeof(LinkYourCardPage))]
        public void CardTab_FollowsTheDelivery(bool delivered, Type page)
        {
            var user = CardApp.ApprovedUser();
            // The order exists before sign-in, so the card tab opens on the delivery state. An
            // order still on its way shows its status, and a delivered one asks to link the card.
            CardApp.Order(user, delivered);
            using var app = CardApp.SignedIn(user);

            app.Do("go //main/requestcard_home");

            Assert.IsType(page, app.Platform.CurrentPage);
        }

        [Theory]
        [InlineData("", "{code}", "El campo Número de tarjeta es requerido")]
        [InlineData("{pan15}", "{code}", "El número de tarjeta está mal ingresado")]
        [InlineData("{pan}", "", "El campo código de cuarta linea es requerido")]
        [InlineData("{pan}", "00000000", "El código de la cuarta línea no coincide")]
        public void LinkCard_ChecksNumberAndCode(string number, string code, string refusal)
        {
            var user = CardApp.ApprovedUser();
            var (pan, fourthLineCode) = CardApp.UnnamedCard();
            using var app = CardApp.SignedIn(user);
            app.Do("go insert_card");

            // {pan15} is the PAN cut to its first 15 characters, {pan} the whole PAN and {code}
            // the issuer's fourth-line code; an empty row leaves that field empty.
            app.Do("type \"Card number\" " + number.Replace("{pan15}", pan.Substring(0, 15)).Replace("{pan}", pan));
            app.Do("type \"Fourth line code\" " + code.Replace("{code}", fourthLineCode));
            var screen = app.Do("tap Link");

            Assert.Contains(refusal, screen);
            // On each refusal neither the user nor the unnamed card ends up linked.
            Assert.Null(user.CardId);
            Assert.Null(ApiServer.Store.Cards.Single(c => c.Pan == pan).UserId);
        }

        [Fact]
        public void Pause_RefusedForABlockedCard_IsUndone()
        {
            var user = CardApp.ApprovedUser();
            var card = CardApp.WithVirtualCard(user);
            card.State = "BLOCKED";
            using var app = CardApp.SignedIn(user);
            app.Do("go //main/card_detail_home");

            // The switch is tapped on a card the API holds as BLOCKED, so the change is refused.
            var screen = app.Do("tap pauseSwitch");

            Assert.Contains(AppResources.CahngeCardStatusErrorDescription, screen);
            // After the alert closes the switch reads off again, and the card keeps its state.
            Assert.Contains("[switch pauseSwitch] off", app.Do("tap Ok"));
            Assert.Equal("BLOCKED", card.State);
        }
    }
}
