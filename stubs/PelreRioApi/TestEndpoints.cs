using System.Globalization;

namespace PelreRioApi
{
    /// <summary>
    /// TEST-ONLY endpoints, outside the app's API contract: a test's own call stands for what an
    /// outside party would do (a card payment being approved, a card bought at a store). The app
    /// never calls them.
    /// </summary>
    public static class TestEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // Test-only: the Nuvei card payment is approved. Answers the return URL the hosted
            // form then sends the WebView to (the one the app's NuveiFormPage waits for).
            app.MapPost("/test/nuvei/{transactionId}/paid", (HttpRequest request, string transactionId, string nameOnCard) => store.Run(() =>
            {
                var payment = store.NuveiPayments.FirstOrDefault(p => p.Id.ToString() == transactionId)
                    ?? throw ApiError.NotFound("Transacción inexistente");
                if (!payment.Paid)
                {
                    payment.Paid = true;
                    payment.PaidAt = DateTime.Now;
                    payment.AuthCode = Store.RandomDigits(6);
                    payment.NameOnCard = string.IsNullOrWhiteSpace(nameOnCard) ? store.Users.First(u => u.Id == payment.UserId).FullName : nameOnCard;
                    Console.WriteLine($"[nuvei] transaction {payment.Id} paid: USD {payment.Amount.ToString(CultureInfo.InvariantCulture)}");
                }
                return MoneyEndpoints.ReturnUrl(Api.BaseUrl(request), payment);
            }));

            // Test-only: the Macro gateway approves this user's next card payment.
            app.MapPost("/test/macro/{userId}/approve-next", (string userId) => store.Run(() =>
                store.MacroApprovals.Add(store.UserById(userId).Id) || true));

            // Test-only: the issuer hands out an unnamed physical card (as a store would), to be
            // linked with assign-unnamed-card.
            app.MapPost("/test/issuer/unnamed-card", () => store.Run(() =>
            {
                var card = CardEndpoints.Issue(store, null, virtualCard: false);
                Console.WriteLine($"[issuer] unnamed card: pan={card.Pan} fourthLineCode={card.FourthLineCode} expires={card.ExpirationDate}");
                return new { pan = card.Pan, lastFour = card.Pan[^4..], fourthLineCode = card.FourthLineCode, expirationDate = card.ExpirationDate };
            }));
        }
    }
}
