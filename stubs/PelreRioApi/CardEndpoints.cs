using System.Globalization;
using System.Net;

namespace PelreRioApi
{
    /// <summary>
    /// /card/v1/api/Prisma (the card issuer stand-in: virtual and physical cards, state, PIN,
    /// balance and movements) and /card/v1/pedidos-ya (the delivery stand-in for physical cards).
    /// </summary>
    public static class CardEndpoints
    {
        private const string Prisma = "/card/v1/api/Prisma";
        private const string Delivery = "/card/v1/pedidos-ya";

        public static void Map(WebApplication app, Store store)
        {
            MapIssuer(app, store);
            MapDelivery(app, store);
        }

        private static void MapIssuer(WebApplication app, Store store)
        {
            app.MapGet(Prisma + "/check-promotion-code", (string promotionCode) => store.Run(() =>
                !string.IsNullOrWhiteSpace(promotionCode) && store.PromotionCodes.Contains(promotionCode.Trim())));

            // Null data tells the app the card could not be created.
            app.MapPost(Prisma + "/card", (CreateVirtualCardRequest body) => store.Run(() =>
            {
                var user = FindHolder(store, body.CardHolderId);
                if (user == null || !user.OnboardingApproved)
                    return null;
                if (!string.IsNullOrWhiteSpace(body.PromotionCode) && !store.PromotionCodes.Contains(body.PromotionCode.Trim()))
                    return null;
                var current = store.CurrentCard(user);
                if (current is { Virtual: true } && current.State != "BLOCKED")
                    return new { cardId = current.Id.ToString(), cardType = "VIRTUAL" };
                var card = Issue(store, user.Id, virtualCard: true);
                card.PromotionCode = body.PromotionCode;
                Assign(store, user, card);
                return new { cardId = card.Id.ToString(), cardType = "VIRTUAL" };
            }));

            // Links a delivered (unnamed) physical card: its PAN, last four digits and fourth-line
            // code must match a card the issuer has handed out and nobody holds yet.
            app.MapPost(Prisma + "/assign-unnamed-card", (LinkCardRequest body) => store.Run(() =>
            {
                var user = FindHolder(store, body.CardHolderId) ?? throw ApiError.BadRequest("No existe un usuario con ese documento");
                if (!user.OnboardingApproved)
                    throw ApiError.BadRequest("El usuario no tiene la identidad validada");
                var pan = Store.Digits(body.Pan);
                if (pan.Length != 16 || (!string.IsNullOrEmpty(body.LastFour) && !pan.EndsWith(Store.Digits(body.LastFour))))
                    throw ApiError.BadRequest("El número de tarjeta no es válido");
                var card = store.Cards.FirstOrDefault(c => !c.Virtual && c.Pan == pan)
                    ?? throw ApiError.BadRequest("La tarjeta no existe");
                if (card.UserId != null && card.UserId != user.Id)
                    throw ApiError.BadRequest("La tarjeta ya está asociada a otro usuario");
                if (!string.Equals(card.FourthLineCode, body.FourthLineCode?.Trim(), StringComparison.OrdinalIgnoreCase))
                    throw ApiError.BadRequest("El código de la cuarta línea no coincide");
                card.UserId = user.Id;
                card.PromotionCode = body.PromotionCode;
                Assign(store, user, card);
                return card.Id.ToString();
            }));

            app.MapGet(Prisma + "/decoded-card", (string cardId) => store.Run(() =>
            {
                var card = store.CardById(cardId);
                return new { cvv2 = card.Cvv2, pan = card.Pan, expirationDate = card.ExpirationDate };
            }));

            app.MapGet(Prisma + "/card-detail", (string cardId) => store.Run(() => new { state = store.CardById(cardId).State }));

            // The app reads the envelope's HttpCode: 200 = done, 400 = refused.
            app.MapPost(Prisma + "/change-status", (string cardId, CardStatusRequest body) => store.RunRaw(() =>
            {
                var card = store.CardById(cardId);
                var target = body.State?.Trim().ToUpperInvariant();
                if (target is not ("ACTIVE" or "SUSPENDED" or "BLOCKED"))
                    return Api.Refused(400, "Estado de tarjeta desconocido", HttpStatusCode.BadRequest);
                if (card.State == "BLOCKED" && target != "BLOCKED")
                    return Api.Refused(400, "La tarjeta está bloqueada", HttpStatusCode.BadRequest);
                card.State = target;
                card.StateReason = body.Reason;
                if (target == "BLOCKED")
                {
                    // A lost or stolen card leaves the user without a card in use; its balance
                    // moves to the next card the user gets.
                    var owner = store.Users.FirstOrDefault(u => u.CardId == card.Id);
                    if (owner != null)
                        owner.CardId = null;
                }
                return Api.Ok(HttpStatusCode.OK);
            }));

            app.MapPatch(Prisma + "/request-change-pin", (string cardId, PinRequest body) => store.Run(() =>
            {
                var card = store.CardById(cardId);
                var pin = body.Pin?.Trim() ?? string.Empty;
                if (pin.Length < 4 || pin.Length > 12 || Store.Digits(pin) != pin || card.State == "BLOCKED")
                    return false;
                card.Pin = pin;
                return true;
            }));

            app.MapGet(Prisma + "/card-balance", (string cardId) => store.Run(() =>
            {
                var card = store.CardById(cardId);
                var available = (double)card.Available;
                return new { currencyCode = "032", ledger = available, available, credit = 0.0, balance = available };
            }));

            app.MapGet(Prisma + "/card-transactions-new", (string userId, string month, string year) => store.Run(() =>
            {
                var user = store.UserById(userId);
                if (!int.TryParse(month, out var m) || !int.TryParse(year, out var y))
                    throw ApiError.BadRequest("Mes o año inválido");
                return store.Cards
                    .Where(c => c.UserId == user.Id)
                    .SelectMany(c => c.Entries)
                    .Where(e => e.Date.Month == m && e.Date.Year == y)
                    .OrderByDescending(e => e.Date)
                    .Select(e => new
                    {
                        merchantName = e.MerchantName,
                        amount = (double)e.Amount,
                        date = e.Date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                        movementType = e.MovementType,
                        currency = e.Currency,
                    })
                    .ToList();
            }));
        }

        private static void MapDelivery(WebApplication app, Store store)
        {
            app.MapPost(Delivery + "/create-order-new", (HttpRequest request, ShippingOrderRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                if (!user.OnboardingApproved)
                    throw ApiError.BadRequest("El usuario no tiene la identidad validada");
                if (string.IsNullOrWhiteSpace(body.AddressStreet) || string.IsNullOrWhiteSpace(body.City))
                    throw ApiError.BadRequest("La dirección de entrega está incompleta");
                if (store.Orders.Any(o => o.UserId == user.Id && o.Status is "Created" or "Confirmed"))
                    throw ApiError.BadRequest("Ya hay un envío en curso");
                var order = new ShippingOrder
                {
                    Id = store.NextId("order", 70001),
                    UserId = user.Id,
                    Status = "Confirmed",
                    ReferenceId = body.ReferenceId,
                    NotificationMail = body.NotificationMail,
                    DeliveryTime = body.DeliveryTime,
                    AddressStreet = body.AddressStreet,
                    AddressAdditional = body.AddressAdditional,
                    City = body.City,
                    Name = body.Name,
                    Phone = body.Phone,
                    Instructions = body.Instructions,
                    CreatedAt = DateTime.Now,
                    LastUpdated = DateTime.Now,
                };
                order.LocationUrl = $"{Api.BaseUrl(request)}/delivery/track/{order.Id}";
                store.Orders.Add(order);
                return Json.Order(order);
            }));

            app.MapPost(Delivery + "/confirm-order", async (HttpRequest request) =>
            {
                var orderId = await Api.ReadStringBody(request);
                return store.Run(() =>
                {
                    var order = FindOrder(store, orderId);
                    if (order.Status == "Created")
                    {
                        order.Status = "Confirmed";
                        order.LastUpdated = DateTime.Now;
                    }
                    return Json.Order(order);
                });
            });

            // The courier hands the card over: the issuer's unnamed physical card for this order
            // is printed as its envelope would show it, for the user to link.
            app.MapPost(Delivery + "/confirm-delivery", (string shippingIdentifier) => store.Run(() =>
            {
                var order = FindOrder(store, shippingIdentifier);
                if (order.Status != "Confirmed")
                    return false;
                order.Status = "Delivered";
                order.LastUpdated = DateTime.Now;
                var card = Issue(store, null, virtualCard: false);
                Console.WriteLine($"[issuer] card delivered with order {order.Id}: pan={card.Pan} fourthLineCode={card.FourthLineCode} expires={card.ExpirationDate}");
                return true;
            }));

            app.MapPost(Delivery + "/shipping-status", async (HttpRequest request) =>
            {
                var userId = await Api.ReadStringBody(request);
                return store.Run(() =>
                {
                    var user = store.UserById(userId);
                    var order = store.Orders.Where(o => o.UserId == user.Id && o.Status != "CanceledByUser").OrderByDescending(o => o.Id).FirstOrDefault();
                    return order == null ? null : new { order.Status, order.LocationUrl, Identifier = order.Id.ToString() };
                });
            });

            app.MapPost(Delivery + "/cancel-order", (string shippingIdentifier, CancelShippingOrderRequest body) => store.Run(() =>
            {
                var order = FindOrder(store, shippingIdentifier);
                if (order.Status is "Delivered" or "CanceledByUser")
                    return false;
                order.Status = "CanceledByUser";
                order.CancelReason = body?.ReasonText;
                order.LastUpdated = DateTime.Now;
                return true;
            }));

            // The tracking page the app shows in its WebView.
            app.MapGet("/delivery/track/{id}", (string id) => store.RunRaw(() =>
            {
                var order = FindOrder(store, id);
                return Api.Html($"Envío {order.Id}",
                    $"<p>Estado: {order.Status}</p><p>Destino: {WebUtility.HtmlEncode(order.AddressStreet)}, {WebUtility.HtmlEncode(order.City)}</p>");
            }));
        }

        private static User FindHolder(Store store, string nationalIdentifier)
        {
            var id = nationalIdentifier?.Trim();
            return string.IsNullOrEmpty(id) ? null : store.Users.FirstOrDefault(u => u.NationalIdentifier == id);
        }

        private static ShippingOrder FindOrder(Store store, string id) =>
            store.Orders.FirstOrDefault(o => o.Id.ToString() == id?.Trim()) ?? throw ApiError.NotFound($"No existe el envío {id}");

        /// <summary>The issuer creates a card: numeric id, PAN, CVV2, expiry in three years.</summary>
        public static Card Issue(Store store, long? userId, bool virtualCard)
        {
            string pan;
            do
                pan = Store.NewPan();
            while (store.Cards.Any(c => c.Pan == pan));
            var card = new Card
            {
                Id = store.NextId("card", 1001),
                UserId = userId,
                Virtual = virtualCard,
                Pan = pan,
                Cvv2 = Store.RandomDigits(3),
                ExpirationDate = DateTime.Today.AddYears(3).ToString("MM/yy", CultureInfo.InvariantCulture),
                FourthLineCode = virtualCard ? null : Store.RandomDigits(8),
            };
            store.Cards.Add(card);
            return card;
        }

        /// <summary>Makes the card the user's card in use, carrying over what was left on blocked cards.</summary>
        private static void Assign(Store store, User user, Card card)
        {
            foreach (var blocked in store.Cards.Where(c => c.UserId == user.Id && c.State == "BLOCKED" && c.Available > 0))
            {
                card.Available += blocked.Available;
                card.Entries.Add(new CardEntry(DateTime.Now, $"Saldo de la tarjeta ****{blocked.Pan[^4..]}", blocked.Available, "LOAD", "032"));
                blocked.Available = 0;
            }
            user.CardId = card.Id;
        }
    }
}
