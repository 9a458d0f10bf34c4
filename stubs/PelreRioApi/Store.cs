using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PelreRioApi
{
    public sealed class User
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string ProfilePicture { get; set; }
        public string AppleId { get; set; }
        public string PasswordSalt { get; set; }
        public string PasswordHash { get; set; }
        public bool EmailVerified { get; set; }
        public string EmailToken { get; set; }
        public string ResetToken { get; set; }
        public decimal Usd { get; set; }

        // Onboarding
        public string OnboardingStatus { get; set; } = "Incomplete";
        public bool PhoneVerified { get; set; }
        public string NationalIdentifier { get; set; }
        public string DocumentType { get; set; }
        public string Gender { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public DateTime BirthDate { get; set; }
        public string MetamapId { get; set; }
        public string AdvisorId { get; set; }
        public long BusinessModelId { get; set; } = 1;
        public long BusinessPartnerId { get; set; }

        /// <summary>The card in use (the app's NewCardId); null when the user has none.</summary>
        public long? CardId { get; set; }

        public string FullName => $"{Name} {LastName}".Trim();

        public bool OnboardingApproved => OnboardingStatus == "Passed" || OnboardingStatus == "MetamapApproved";
    }

    public sealed class Card
    {
        public long Id { get; set; }
        public long? UserId { get; set; }
        public bool Virtual { get; set; }
        public string Pan { get; set; }
        public string Cvv2 { get; set; }
        public string ExpirationDate { get; set; }
        public string FourthLineCode { get; set; }
        public string State { get; set; } = "ACTIVE";
        public string StateReason { get; set; }
        public string Pin { get; set; }
        public string PromotionCode { get; set; }
        public decimal Available { get; set; }
        public List<CardEntry> Entries { get; } = new List<CardEntry>();
    }

    public sealed record CardEntry(DateTime Date, string MerchantName, decimal Amount, string MovementType, string Currency);

    /// <summary>A transfer (type 2, Done) or a money request (type 3, Pending/Accepted/Rejected).</summary>
    public sealed class Movement
    {
        public string ReferenceCode { get; set; }
        public long FromId { get; set; }
        public long ToId { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountAfterCommission { get; set; }
        public string Concept { get; set; }
        public DateTime Date { get; set; }
        public int MovementTypeId { get; set; }
        public string State { get; set; }
    }

    public sealed record CashEntry(long UserId, decimal Amount, string UserFromId, DateTime Date);

    public sealed class Notification
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public DateTime NotificationTime { get; set; }
        public string NotificationContent { get; set; }
        public string OperationNumber { get; set; }
        public bool IsPending { get; set; } = true;
    }

    public sealed record Subscription(long UserId, string RegistrationToken, bool IsAndroid);

    public sealed class ShippingOrder
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public string Status { get; set; }
        public string ReferenceId { get; set; }
        public string NotificationMail { get; set; }
        public string DeliveryTime { get; set; }
        public string AddressStreet { get; set; }
        public string AddressAdditional { get; set; }
        public string City { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Instructions { get; set; }
        public string CancelReason { get; set; }
        public string LocationUrl { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastUpdated { get; set; }
    }

    public sealed class NuveiPayment
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public string Email { get; set; }
        public decimal Amount { get; set; }
        public bool Paid { get; set; }
        public bool Credited { get; set; }
        public string NameOnCard { get; set; }
        public string AuthCode { get; set; }
        public DateTime? PaidAt { get; set; }
    }

    public sealed record Upload(string Path, long UserId, string Kind, string FileName, byte[] Content);

    public sealed record IdentityCheck(string MetamapId, long UserId, bool[] Passed);

    public sealed record PhoneCode(string Phone, string Code, DateTime Expires);

    public sealed record Coupon(long Id, long UserId, long ProductId, string SuccessCode, string DocumentGuid, DateTime DocumentDate, string NotificationCode);

    public sealed record PriceTier(decimal MinimumAmount, decimal MaximumAmount, decimal Percentage);

    public sealed record PriceTable(List<PriceTier> Bonus, List<PriceTier> Fee);

    public sealed record Advisor(string Id, string Name, string LastName, string Code);

    public sealed record CategorySeed(int Id, int? ParentId, string Name, string Description);

    public sealed record LocationSeed(string Place, string Address, double Latitude, double Longitude);

    public sealed record ProductSeed(long Id, int CategoryId, string Name, string Description, string Discount, string Legals, string Details, long CuponId, bool IsOutstanding, List<LocationSeed> Locations);

    /// <summary>
    /// All state of the stand-in, guarded by one lock (Run). Users, balances, cards, movements and the
    /// rest start empty; the seed below is reference data that no job creates.
    /// </summary>
    public sealed class Store
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, long> _ids = new Dictionary<string, long>();

        public List<User> Users { get; } = new List<User>();
        public List<Card> Cards { get; } = new List<Card>();
        public List<Movement> Movements { get; } = new List<Movement>();
        public List<CashEntry> CashIns { get; } = new List<CashEntry>();
        public List<CashEntry> CashOuts { get; } = new List<CashEntry>();
        public List<Notification> Notifications { get; } = new List<Notification>();
        public List<Subscription> Subscriptions { get; } = new List<Subscription>();
        public List<ShippingOrder> Orders { get; } = new List<ShippingOrder>();
        public List<NuveiPayment> NuveiPayments { get; } = new List<NuveiPayment>();
        public HashSet<long> MacroApprovals { get; } = new HashSet<long>();
        public List<Upload> Uploads { get; } = new List<Upload>();
        public List<IdentityCheck> IdentityChecks { get; } = new List<IdentityCheck>();
        public Dictionary<long, PhoneCode> PhoneCodes { get; } = new Dictionary<long, PhoneCode>();
        public List<Coupon> Coupons { get; } = new List<Coupon>();

        // Reference data (seed).
        public decimal DollarBuyQuote { get; } = 1000.00m;
        public HashSet<string> PromotionCodes { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "RIO2024", "BIENVENIDA", "PELRE10" };
        public Dictionary<long, PriceTable> Prices { get; } = new Dictionary<long, PriceTable>
        {
            [1] = new PriceTable(
                new List<PriceTier> { new PriceTier(0m, 49.99m, 0m), new PriceTier(50m, 499.99m, 2m), new PriceTier(500m, 100000m, 5m) },
                new List<PriceTier> { new PriceTier(0m, 99.99m, 1.5m), new PriceTier(100m, 100000m, 1m) }),
            [2] = new PriceTable(
                new List<PriceTier> { new PriceTier(0m, 100000m, 3m) },
                new List<PriceTier> { new PriceTier(0m, 100000m, 0m) }),
        };
        // Codes of three digits: the app's code entry takes at most three, numeric.
        public List<Advisor> Advisors { get; } = new List<Advisor>
        {
            new Advisor("1", "Lucía", "Fernández", "101"),
            new Advisor("2", "Martín", "Gómez", "102"),
            new Advisor("3", "Sofía", "Herrera", "103"),
        };
        public List<(string Name, int PaymentMethodId)> PaymentMethods { get; } = new List<(string, int)> { ("VISA", 1), ("MASTERCARD", 2), ("AMEX", 3), ("DEBIN", 4) };
        public List<CategorySeed> Categories { get; } = new List<CategorySeed>
        {
            new CategorySeed(1, null, "Gastronomía", "Restaurantes y cafeterías"),
            new CategorySeed(2, null, "Entretenimiento", "Cines y teatros"),
            new CategorySeed(3, null, "Salud", "Farmacias y ópticas"),
            new CategorySeed(4, null, "Educación", "Cursos e idiomas"),
            new CategorySeed(5, null, "Deportes", "Gimnasios y clubes"),
            new CategorySeed(11, 1, "Restaurantes", "Almuerzos y cenas"),
            new CategorySeed(12, 1, "Cafeterías", "Café y pastelería"),
            new CategorySeed(21, 2, "Cines", "Entradas y combos"),
            new CategorySeed(22, 2, "Teatros", "Obras y recitales"),
            new CategorySeed(31, 3, "Farmacias", "Medicamentos y perfumería"),
            new CategorySeed(41, 4, "Idiomas", "Cursos de idiomas"),
            new CategorySeed(51, 5, "Gimnasios", "Cuotas y clases"),
        };
        public List<ProductSeed> Products { get; }

        public Store()
        {
            var center = new LocationSeed("Capital Federal", "Av. Corrientes 1200, CABA", -34.6037, -58.3816);
            var palermo = new LocationSeed("Capital Federal", "Av. Santa Fe 3500, CABA", -34.5875, -58.4097);
            var north = new LocationSeed("Gran Buenos Aires Norte", "Av. del Libertador 14000, Martínez", -34.4920, -58.5050);
            Products = new List<ProductSeed>
            {
                new ProductSeed(101, 11, "Parrilla El Fogón", "25% de descuento en tu cena de lunes a jueves", "25%", "No acumulable con otras promociones.", "Válido presentando el cupón.", 9101, true, new List<LocationSeed> { center, north }),
                new ProductSeed(102, 11, "Trattoria Nonna", "15% de descuento en pastas caseras", "15%", "Máximo 4 personas por mesa.", "Válido todos los días.", 9102, false, new List<LocationSeed> { palermo }),
                new ProductSeed(103, 12, "Café del Puerto", "2x1 en cafés y 10% en pastelería", "10%", "Solo en el salón.", "De 8 a 12 h.", 9103, true, new List<LocationSeed> { center }),
                new ProductSeed(104, 21, "Cine Lumière", "30% de descuento en entradas 2D", "30%", "No válido en estrenos.", "Comprando en boletería.", 9104, true, new List<LocationSeed> { palermo, north }),
                new ProductSeed(105, 22, "Teatro del Centro", "20% de descuento en plateas", "20%", "Sujeto a disponibilidad.", "Funciones de miércoles.", 9105, false, new List<LocationSeed> { center }),
                new ProductSeed(106, 31, "Farmacia Central", "10% de descuento en perfumería", "10%", "No incluye medicamentos.", "Compras en local.", 9106, true, new List<LocationSeed> { center, palermo }),
                new ProductSeed(107, 41, "Idiomas Online", "40% de descuento en el primer mes", "40%", "Solo nuevos alumnos.", "Curso a distancia.", 9107, false, null),
                new ProductSeed(108, 51, "Gimnasio Activo", "35% de descuento en la cuota mensual", "35%", "Pago en efectivo o débito.", "Pase libre.", 9108, true, new List<LocationSeed> { north }),
            };
        }

        /// <summary>Runs a handler under the store's lock and wraps its result in the app's envelope.</summary>
        public IResult Run(Func<object> handler)
        {
            lock (_sync)
                return Api.Ok(handler());
        }

        /// <summary>Runs a handler under the store's lock; the handler builds the whole result.</summary>
        public IResult RunRaw(Func<IResult> handler)
        {
            lock (_sync)
                return handler();
        }

        public long NextId(string kind, long first)
        {
            _ids[kind] = _ids.TryGetValue(kind, out var last) ? last + 1 : first;
            return _ids[kind];
        }

        public string NextReferenceCode() => $"{DateTime.Now:yyMMdd}{NextId("reference", 10001)}";

        public User FindUser(string id) =>
            long.TryParse(id, out var value) ? Users.FirstOrDefault(u => u.Id == value) : null;

        public User UserById(string id) =>
            string.IsNullOrWhiteSpace(id)
                ? throw ApiError.BadRequest("Falta el id de usuario")
                : FindUser(id) ?? throw ApiError.NotFound($"No existe el usuario {id}");

        public User FindUserByEmail(string email) =>
            string.IsNullOrWhiteSpace(email) ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        public User UserByEmail(string email) =>
            FindUserByEmail(email) ?? throw ApiError.NotFound($"No existe un usuario con el e-mail {email}");

        public Card CardById(string id) =>
            (long.TryParse(id, out var value) ? Cards.FirstOrDefault(c => c.Id == value) : null)
            ?? throw ApiError.NotFound($"No existe la tarjeta {id}");

        public Card CurrentCard(User user) => user.CardId is long id ? Cards.FirstOrDefault(c => c.Id == id) : null;

        public PriceTable PricesFor(User user) => Prices.TryGetValue(user.BusinessModelId, out var table) ? table : Prices[1];

        /// <summary>The percentage of the last tier with min ≤ amount ≤ max, as the app's view models pick it.</summary>
        public static decimal TierPercentage(IEnumerable<PriceTier> tiers, decimal amount) =>
            tiers.LastOrDefault(t => t.MinimumAmount <= amount && amount <= t.MaximumAmount)?.Percentage ?? 0m;

        public void Notify(User user, string title, string message, string operationNumber)
        {
            Notifications.Add(new Notification
            {
                Id = NextId("notification", 1),
                UserId = user.Id,
                Title = title,
                Message = message,
                NotificationTime = DateTime.Now,
                NotificationContent = message,
                OperationNumber = operationNumber,
            });
            foreach (var subscription in Subscriptions.Where(s => s.UserId == user.Id))
                Console.WriteLine($"[push] to={subscription.RegistrationToken} title=\"{title}\" message=\"{message}\"");
        }

        /// <summary>Prints a code the app's user would receive by e-mail or SMS.</summary>
        public static void Outbox(string channel, string to, string kind, string code) =>
            Console.WriteLine($"[outbox] {channel} to={to} {kind}={code}");

        public static string RandomCode(int length, string alphabet) => RandomNumberGenerator.GetString(alphabet, length);

        public static string RandomDigits(int length) => RandomCode(length, "0123456789");

        public static string HashPassword(string salt, string password) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));

        public static void SetPassword(User user, string password)
        {
            user.PasswordSalt = RandomCode(16, "abcdefghijklmnopqrstuvwxyz0123456789");
            user.PasswordHash = HashPassword(user.PasswordSalt, password);
        }

        public static bool CheckPassword(User user, string password) =>
            password != null && user.PasswordHash == HashPassword(user.PasswordSalt, password);

        public static decimal Round2(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

        public static string Digits(string text) => new string((text ?? string.Empty).Where(char.IsDigit).ToArray());

        /// <summary>Reads an amount as the app formats it: "12.5" (invariant) or "12,5" (es-AR).</summary>
        public static bool TryParseAmount(string text, out decimal amount)
        {
            text = (text ?? string.Empty).Trim();
            if (text.Contains(',') && !text.Contains('.'))
                text = text.Replace(',', '.');
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
        }

        /// <summary>A 16-digit PAN with a valid Luhn check digit.</summary>
        public static string NewPan()
        {
            var body = "4" + RandomDigits(14);
            var sum = 0;
            for (var i = 0; i < body.Length; i++)
            {
                var digit = body[body.Length - 1 - i] - '0';
                if (i % 2 == 0)
                {
                    digit *= 2;
                    if (digit > 9)
                        digit -= 9;
                }
                sum += digit;
            }
            return body + (char)('0' + (10 - sum % 10) % 10);
        }
    }
}
