using System.Globalization;
using System.Net;

namespace PelreRioApi
{
    /// <summary>
    /// /balance/v1, /transactions/v1 and /contact/v1: wallet balances, transfers and money requests,
    /// the USD→ARS card load, the Nuvei cash-in and the Macro card payment (both billing stand-ins).
    /// </summary>
    public static class MoneyEndpoints
    {
        private const int TransferType = 2;
        private const int RequestType = 3;

        public static void Map(WebApplication app, Store store)
        {
            MapBalance(app, store);
            MapTransfers(app, store);
            MapNuvei(app, store);
            MapMacro(app, store);
            MapContacts(app, store);
        }

        private static void MapBalance(WebApplication app, Store store)
        {
            app.MapGet("/balance/v1/balance", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                var ars = store.CurrentCard(user)?.Available ?? 0m;
                return new[] { new { balance = user.Usd, name = "USD" }, new { balance = ars, name = "ARS" } };
            }));

            app.MapGet("/balance/v1/get-cash-in", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return store.CashIns.Where(c => c.UserId == user.Id).OrderByDescending(c => c.Date).Select(Json.Cash).ToList();
            }));

            app.MapGet("/balance/v1/get-cash-out", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return store.CashOuts.Where(c => c.UserId == user.Id).OrderByDescending(c => c.Date).Select(Json.Cash).ToList();
            }));

            // USD → ARS onto the user's card, by amounts (CashInCardCommissionViewModel).
            app.MapPost("/balance/v1/cashout", (string userId, CashOutRequest body) => store.Run(() =>
            {
                var user = store.UserById(userId);
                var card = store.CurrentCard(user) ?? throw ApiError.BadRequest("El usuario no tiene tarjeta");
                if (body.AmountTo <= 0)
                    throw ApiError.BadRequest("El monto en pesos no es válido");
                if (!LoadCard(store, user, card, body.AmountFrom, Store.Round2(body.AmountTo)))
                    throw ApiError.BadRequest("No se pudo cargar la tarjeta: saldo insuficiente o tarjeta no activa");
                return true;
            }));
        }

        private static void MapTransfers(WebApplication app, Store store)
        {
            app.MapPost("/transactions/v1/transaction", (string userId, SendMoneyRequest body) => store.Run(() =>
            {
                var (sender, recipient, amount) = CheckParties(store, userId, body);
                if (sender.Usd < amount)
                    throw ApiError.BadRequest("Saldo insuficiente para realizar el envío");
                var fee = Store.TierPercentage(store.PricesFor(sender).Fee, amount);
                var credited = Store.Round2(amount - amount * fee / 100m);
                sender.Usd -= amount;
                recipient.Usd += credited;
                var movement = AddMovement(store, sender, recipient, amount, credited, body.Concept, TransferType, "Done");
                store.Notify(recipient, "Recibiste dinero", $"{sender.FullName} te envió USD {credited.ToString("0.00", CultureInfo.InvariantCulture)}", movement.ReferenceCode);
                return new { movement.Date, movement.ReferenceCode };
            }));

            // A request is stored as the money would go, from the payer (ContactIdTo) to the
            // requester, as the pending screens read it: the payer sees it among the ones to send,
            // with accept and reject; the requester among the ones to receive.
            app.MapPost("/transactions/v1/request-money", (string userId, SendMoneyRequest body) => store.Run(() =>
            {
                var (requester, payer, amount) = CheckParties(store, userId, body);
                var movement = AddMovement(store, payer, requester, amount, amount, body.Concept, RequestType, "Pending");
                store.Notify(payer, "Te pidieron dinero", $"{requester.FullName} te pidió USD {amount.ToString("0.00", CultureInfo.InvariantCulture)}", movement.ReferenceCode);
                return new { movement.Date, movement.ReferenceCode };
            }));

            app.MapPut("/transactions/v1/accept-money-receipt", (AcceptSendMoneyRequest body) => store.Run(() =>
            {
                var request = store.Movements.FirstOrDefault(m => m.ReferenceCode == body.MovementReferenceCode && m.State == "Pending")
                    ?? throw ApiError.BadRequest("No hay un pedido pendiente con esa referencia");
                var requester = store.Users.First(u => u.Id == request.ToId);
                var payer = store.Users.First(u => u.Id == request.FromId);
                if (!body.Accept)
                {
                    request.State = "Rejected";
                    store.Notify(requester, "Pedido rechazado", $"{payer.FullName} rechazó tu pedido de dinero", request.ReferenceCode);
                    return true;
                }
                if (payer.Usd < request.Amount)
                    throw ApiError.BadRequest("Saldo insuficiente para aceptar el pedido");
                payer.Usd -= request.Amount;
                requester.Usd += request.Amount;
                request.State = "Accepted";
                var transfer = AddMovement(store, payer, requester, request.Amount, request.Amount, request.Concept, TransferType, "Done");
                store.Notify(requester, "Pedido aceptado", $"{payer.FullName} te envió USD {request.Amount.ToString("0.00", CultureInfo.InvariantCulture)}", transfer.ReferenceCode);
                return true;
            }));

            app.MapGet("/transactions/v1/pending-money-sends", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return MovementsOf(store, user, "Pending").ToList();
            }));

            app.MapGet("/transactions/v1/quantity-pending-movements", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return store.Movements.Count(m => m.State == "Pending" && m.FromId == user.Id);
            }));

            app.MapGet("/transactions/v1/transaction-new", (string userId, bool? allMovements, int? count) => store.Run(() =>
            {
                var user = store.UserById(userId);
                var done = MovementsOf(store, user, "Done");
                return (allMovements == true || count is null or <= 0 ? done : done.Take(count.Value)).ToList();
            }));

            // USD → ARS card load (CashInCardAmountViewModel). The ARS figure is recomputed here
            // from the quote and the bonus tier, as the app computes it for display.
            app.MapPost("/transactions/v1/conversion-new", (ConversionRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId.ToString(CultureInfo.InvariantCulture));
                if (body.OriginCurrencyName != "USD" || body.TargetCurrencyName != "ARS" || body.OriginCurrencyAmount <= 0)
                    return false;
                var card = store.Cards.FirstOrDefault(c => c.UserId == user.Id && (c.Id.ToString() == body.NewCardId || c.Id == body.CardId))
                    ?? store.CurrentCard(user);
                if (card == null)
                    return false;
                var bonus = Store.TierPercentage(store.PricesFor(user).Bonus, body.OriginCurrencyAmount);
                var finalQuote = Store.Round2(store.DollarBuyQuote * (1 + bonus / 100m));
                var ars = Store.Round2(body.OriginCurrencyAmount * finalQuote);
                if (ars <= 500m)
                    return false;
                return LoadCard(store, user, card, body.OriginCurrencyAmount, ars);
            }));
        }

        private static void MapNuvei(WebApplication app, Store store)
        {
            // The link the app opens in its WebView: the stand-in of the Nuvei hosted payment form.
            app.MapGet("/transactions/v1/nuvei/get-link", (HttpRequest request, string email, string amount) => store.Run(() =>
            {
                var user = store.UserByEmail(email);
                if (!Store.TryParseAmount(amount, out var value) || value <= 0)
                    throw ApiError.BadRequest("El monto no es válido");
                var payment = new NuveiPayment { Id = store.NextId("nuvei", 500001), UserId = user.Id, Email = user.Email, Amount = Store.Round2(value) };
                store.NuveiPayments.Add(payment);
                var link = $"{Api.BaseUrl(request)}/nuvei/checkout/{payment.Id}";
                Console.WriteLine($"[nuvei] transaction {payment.Id} for {user.Email} USD {payment.Amount.ToString(CultureInfo.InvariantCulture)}: {link} (unpaid)");
                return link;
            }));

            // The hosted form. It takes no card data here: billing stays unpaid unless a test marks
            // the transaction paid (POST /test/nuvei/{id}/paid); then the page moves the WebView on
            // to the return URL the app waits for (ppp_status=OK).
            app.MapGet("/nuvei/checkout/{id}", (HttpRequest request, string id) => store.RunRaw(() =>
            {
                var payment = store.NuveiPayments.FirstOrDefault(p => p.Id.ToString() == id)
                    ?? throw ApiError.NotFound("Transacción inexistente");
                var amount = payment.Amount.ToString("0.00", CultureInfo.InvariantCulture);
                if (!payment.Paid)
                {
                    return Api.Html("Pago con tarjeta",
                        $"<p>Transacción {payment.Id}: USD {amount}.</p><p>Pago pendiente: este formulario de prueba no cobra tarjetas.</p>",
                        "<meta http-equiv=\"refresh\" content=\"5\">");
                }
                var returnUrl = WebUtility.HtmlEncode(ReturnUrl(Api.BaseUrl(request), payment));
                return Api.Html("Pago aprobado",
                    $"<p>Transacción {payment.Id}: USD {amount} aprobada.</p><p><a id=\"continue\" href=\"{returnUrl}\">Continuar</a></p>" +
                    $"<script>window.location.href = document.getElementById('continue').href;</script>");
            }));

            app.MapGet("/nuvei/return", (string TransactionID) => Api.Html("Pago aprobado", $"<p>Transacción {WebUtility.HtmlEncode(TransactionID)} aprobada.</p>"));

            app.MapPost("/transactions/v1/nuvei/post-payment", (NuveiPaymentRequest body) => store.Run(() =>
            {
                var payment = store.NuveiPayments.FirstOrDefault(p => p.Id.ToString() == body.TransactionID)
                    ?? throw ApiError.BadRequest("Transacción de pago inexistente");
                if (!payment.Paid)
                    throw ApiError.BadRequest("El pago no fue aprobado");
                if (body.UserId != null && body.UserId != payment.UserId.ToString())
                    throw ApiError.BadRequest("La transacción pertenece a otro usuario");
                if (payment.Credited)
                    return true;
                var user = store.Users.First(u => u.Id == payment.UserId);
                user.Usd += payment.Amount;
                payment.Credited = true;
                store.CashIns.Add(new CashEntry(user.Id, payment.Amount, user.Id.ToString(), DateTime.Now));
                return true;
            }));
        }

        public static string ReturnUrl(string baseUrl, NuveiPayment payment) =>
            $"{baseUrl}/nuvei/return?ppp_status=OK" +
            $"&totalAmount={payment.Amount.ToString("0.00", CultureInfo.InvariantCulture)}&currency=USD" +
            $"&email={Uri.EscapeDataString(payment.Email)}&nameOnCard={Uri.EscapeDataString(payment.NameOnCard ?? string.Empty)}" +
            $"&TransactionID={payment.Id}&Status=APPROVED&AuthCode={payment.AuthCode}" +
            $"&responseTimeStamp={Uri.EscapeDataString(payment.PaidAt?.ToString("yyyy-MM-dd.HH:mm:ss", CultureInfo.InvariantCulture) ?? string.Empty)}";

        private static void MapMacro(WebApplication app, Store store)
        {
            app.MapGet("/transactions/v1/macro/payment-methods", () => store.Run(() =>
                store.PaymentMethods.Select(p => new { p.Name, p.PaymentMethodId }).ToList()));

            app.MapGet("/transactions/v1/macro/client-ip-address", (HttpContext context) =>
                Api.Ok(context.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? "127.0.0.1"));

            // The Macro gateway stand-in is billing: it answers unpaid (false) unless a test has
            // approved the user's next payment (POST /test/macro/{userId}/approve-next).
            app.MapPost("/transactions/v1/macro/payment", (string amount, MacroPaymentRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.Payer?.UserId.ToString(CultureInfo.InvariantCulture));
                var card = store.Cards.FirstOrDefault(c => c.Id == body.Payer.CardId && c.UserId == user.Id)
                    ?? throw ApiError.BadRequest("La tarjeta a recargar no es del usuario");
                var digits = Store.Digits(amount);
                if (digits.Length == 0 || digits != amount || store.PaymentMethods.All(p => p.PaymentMethodId != body.Payment?.MedioPagoId))
                    throw ApiError.BadRequest("Datos de pago inválidos");
                if (!store.MacroApprovals.Remove(user.Id))
                    return false;
                // The amount comes as digits with two implied decimals ("1.500,00" → "150000").
                var ars = decimal.Parse(digits, CultureInfo.InvariantCulture) / 100m;
                card.Available += ars;
                card.Entries.Add(new CardEntry(DateTime.Now, "Recarga con tarjeta", ars, "LOAD", "032"));
                return true;
            }));
        }

        private static void MapContacts(WebApplication app, Store store)
        {
            app.MapGet("/contact/v1/get-all-contacts", () => store.Run(() => store.Users.Select(Json.Contact).ToList()));

            // A device contact is matched to a registered user by e-mail or phone number; an unknown
            // contact comes back as sent, not approved.
            app.MapPost("/contact/v1/check-contact", (ContactRequest body) => store.Run(() =>
            {
                var user = store.FindUserByEmail(body.Email) ?? FindByPhone(store, body.PhoneNumber);
                if (user != null)
                    return Json.Contact(user);
                return new { userId = (string)null, email = body.Email, name = body.Name, lastName = body.LastName, phoneNumber = body.PhoneNumber, hasOnboardingApproved = false };
            }));
        }

        private static User FindByPhone(Store store, string phone)
        {
            var digits = Store.Digits(phone);
            if (digits.Length < 8)
                return null;
            return store.Users.FirstOrDefault(u =>
            {
                var own = Store.Digits(u.PhoneNumber);
                return own.Length >= 8 && (own.EndsWith(digits) || digits.EndsWith(own));
            });
        }

        private static (User From, User To, decimal Amount) CheckParties(Store store, string userId, SendMoneyRequest body)
        {
            var from = store.UserById(userId);
            var amount = Store.Round2(body.Amount);
            if (amount <= 0)
                throw ApiError.BadRequest("El monto debe ser mayor a cero");
            var to = store.FindUser(body.ContactIdTo) ?? throw ApiError.BadRequest("El destinatario no es un usuario registrado");
            if (to.Id == from.Id)
                throw ApiError.BadRequest("No podés operar con vos mismo");
            if (!from.OnboardingApproved || !to.OnboardingApproved)
                throw ApiError.BadRequest("Ambos usuarios deben tener la identidad validada");
            return (from, to, amount);
        }

        private static Movement AddMovement(Store store, User from, User to, decimal amount, decimal afterCommission, string concept, int type, string state)
        {
            var movement = new Movement
            {
                ReferenceCode = store.NextReferenceCode(),
                FromId = from.Id,
                ToId = to.Id,
                Amount = amount,
                AmountAfterCommission = afterCommission,
                Concept = concept,
                Date = DateTime.Now,
                MovementTypeId = type,
                State = state,
            };
            store.Movements.Add(movement);
            return movement;
        }

        private static IEnumerable<object> MovementsOf(Store store, User user, string state) =>
            store.Movements
                .Where(m => m.State == state && (m.FromId == user.Id || m.ToId == user.Id))
                .OrderByDescending(m => m.Date)
                .Select(m => Json.Movement(m, store.Users.First(u => u.Id == m.FromId), store.Users.First(u => u.Id == m.ToId)));

        /// <summary>Debits USD and credits the card in ARS; false if the USD or the card state do not allow it.</summary>
        private static bool LoadCard(Store store, User user, Card card, decimal usd, decimal ars)
        {
            usd = Store.Round2(usd);
            if (usd <= 0 || user.Usd < usd || card.State != "ACTIVE")
                return false;
            user.Usd -= usd;
            card.Available += ars;
            card.Entries.Add(new CardEntry(DateTime.Now, "Carga desde USD", ars, "LOAD", "032"));
            store.CashOuts.Add(new CashEntry(user.Id, usd, user.Id.ToString(), DateTime.Now));
            return true;
        }
    }
}
