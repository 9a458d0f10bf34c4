using System.Globalization;

namespace PelreRioApi
{
    /// <summary>
    /// /operations/v1: the dollar quote and bonus percentages, and the benefits catalogue stand-in
    /// (categories, products with locations, coupon activation, partner registration).
    /// </summary>
    public static class BenefitsEndpoints
    {
        private const string Base = "/operations/v1/api/Assista/v2";

        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/operations/v1/daily-quotes", () => store.Run(() =>
                new { Id = 1L, fecha = DateTime.Today, compra = store.DollarBuyQuote, bonus = 0 }));

            // type 2 = fee tiers, anything else = bonus tiers, of the default business model.
            app.MapGet("/operations/v1/get-percentages", (int? type) => store.Run(() =>
                (type == 2 ? store.Prices[1].Fee : store.Prices[1].Bonus)
                    .Select((t, i) => new { Id = (long)i + 1, t.MinimumAmount, t.MaximumAmount, t.Percentage })
                    .ToList()));

            app.MapGet(Base + "/categories", () => store.Run(() =>
                store.Categories.Where(c => c.ParentId == null).Select(c => Category(store, c, withChildren: true)).ToList()));

            app.MapGet(Base + "/subcategories", (int categoryId) => store.Run(() =>
                store.Categories.Where(c => c.ParentId == categoryId).Select(c => Category(store, c, withChildren: false)).ToList()));

            app.MapGet(Base + "/products", (int? take, int? skip, bool? isOutstanding, int? categoryId) => store.Run(() =>
                ProductsIn(store, categoryId ?? 0)
                    .Where(p => isOutstanding != true || p.IsOutstanding)
                    .Skip(Math.Max(skip ?? 0, 0))
                    .Take(take is > 0 ? take.Value : int.MaxValue)
                    .Select(Product)
                    .ToList()));

            app.MapGet(Base + "/product/{productId}", (long productId) => store.Run(() =>
                Product(store.Products.FirstOrDefault(p => p.Id == productId) ?? throw ApiError.NotFound($"No existe el beneficio {productId}"))));

            // Products with a branch within 50 km of the point, nearest first.
            app.MapGet(Base + "/nearby-products", (string latitude, string longitude, int? categoryId) => store.Run(() =>
            {
                if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                    throw ApiError.BadRequest("Coordenadas inválidas");
                return ProductsIn(store, categoryId ?? 0)
                    .Where(p => p.Locations != null)
                    .Select(p => (Product: p, Distance: p.Locations.Min(l => DistanceKm(lat, lon, l.Latitude, l.Longitude))))
                    .Where(x => x.Distance <= 50)
                    .OrderBy(x => x.Distance)
                    .Select(x => Product(x.Product))
                    .ToList();
            }));

            app.MapPost(Base + "/register-user", (AssistaUserRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                if (user.BusinessPartnerId == 0)
                    user.BusinessPartnerId = store.NextId("partner", 300001);
                return true;
            }));

            app.MapPost(Base + "/benefit", (CouponHolderRequest body) => store.Run(() =>
            {
                var user = (string.IsNullOrWhiteSpace(body.MemberId) ? null : store.Users.FirstOrDefault(u => u.NationalIdentifier == body.MemberId.Trim()))
                    ?? store.FindUserByEmail(body.Mail)
                    ?? throw ApiError.BadRequest("No existe el socio");
                if (user.BusinessPartnerId == 0)
                    throw ApiError.BadRequest("El usuario no está adherido al programa de beneficios");
                var product = (long.TryParse(body.ProductId, out var id) ? store.Products.FirstOrDefault(p => p.Id == id) : null)
                    ?? throw ApiError.BadRequest("No existe el beneficio");
                if (body.Quantity < 1)
                    throw ApiError.BadRequest("La cantidad debe ser al menos 1");
                var coupon = new Coupon(store.NextId("coupon", 1), user.Id, product.Id,
                    Store.RandomCode(10, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"), Guid.NewGuid().ToString(), DateTime.Now, Store.RandomDigits(6));
                store.Coupons.Add(coupon);
                return Coupon(store, coupon);
            }));

            app.MapGet(Base + "/coupons", (long businessPartnerId) => store.Run(() =>
            {
                var user = store.Users.FirstOrDefault(u => u.BusinessPartnerId == businessPartnerId && businessPartnerId != 0)
                    ?? throw ApiError.NotFound("No existe el socio");
                return store.Coupons.Where(c => c.UserId == user.Id).OrderByDescending(c => c.Id).Select(c => Coupon(store, c)).ToList();
            }));
        }

        private static IEnumerable<ProductSeed> ProductsIn(Store store, int categoryId) =>
            categoryId == 0
                ? store.Products
                : store.Products.Where(p => p.CategoryId == categoryId || store.Categories.Any(c => c.Id == p.CategoryId && c.ParentId == categoryId));

        private static object Category(Store store, CategorySeed c, bool withChildren)
        {
            var products = ProductsIn(store, c.Id).ToList();
            return new
            {
                id = c.Id,
                parentId = c.ParentId?.ToString(),
                name = c.Name,
                url = (string)null,
                productsCount = products.Count,
                imageUrl = (string)null,
                description = c.Description,
                subCategories = withChildren
                    ? store.Categories.Where(s => s.ParentId == c.Id).Select(s => Category(store, s, withChildren: false)).ToList()
                    : new List<object>(),
                topProducts = products.OrderByDescending(p => p.IsOutstanding).Take(3).Select(Product).ToList(),
            };
        }

        private static string ExpirationDate => new DateTime(DateTime.Today.Year + 1, 12, 31).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        private static object Product(ProductSeed p) => new
        {
            id = p.Id,
            name = p.Name,
            legals = p.Legals,
            details = p.Details,
            description = p.Description,
            currencySymbol = "$",
            cuponId = p.CuponId,
            thumbnailPicture = (string)null,
            mainPicture = (string)null,
            horizontalPicture = (string)null,
            companyLogo = (string)null,
            discount = p.Discount,
            expirationDate = ExpirationDate,
            productLocations = p.Locations?.Select(l => new { place = l.Place, address = l.Address, latitude = l.Latitude, longitude = l.Longitude }).ToList(),
        };

        private static object Coupon(Store store, Coupon c)
        {
            var p = store.Products.First(x => x.Id == c.ProductId);
            return new
            {
                id = (int)c.Id,
                productName = p.Name,
                cuponId = (int)p.CuponId,
                documentDate = c.DocumentDate,
                successCode = c.SuccessCode,
                successQr = c.SuccessCode,
                documentGuid = c.DocumentGuid,
                documentStatus = 1,
                notificationCode = c.NotificationCode,
                success = "true",
                legals = p.Legals,
                details = p.Details,
                thumbnailPicture = (string)null,
                mainPicture = (string)null,
                horizontalPicture = (string)null,
                companyLogo = (string)null,
                discount = p.Discount,
                expirationDate = ExpirationDate,
                status = 1,
                shoppinCartId = (int)c.Id,
                providerLabel = "PelreRio Beneficios",
                info = (object)null,
                name = p.Name,
            };
        }

        private static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
        {
            const double radius = 6371.0;
            var dLat = (lat2 - lat1) * Math.PI / 180;
            var dLon = (lon2 - lon1) * Math.PI / 180;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * radius * Math.Asin(Math.Sqrt(a));
        }
    }
}
