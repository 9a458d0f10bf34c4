/*
 * Refit interface for the operations service. It covers daily dollar quotes, percentage lookups
 * and the Assista benefits catalogue: categories and subcategories, paged and nearby products,
 * product detail, coupon activation and listing, and user registration. Placeholders are filled by
 * parameter name, and results come wrapped in NewApiResponse.
 */
using PelreRio.Models;
using PelreRio.Models.Benefits;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.ApiClient.ApisInterfaces
{
    public interface IOperationsApi
    {
        [Get("/operations/v1/daily-quotes")]
        Task<NewApiResponse<DollarQuote>> GetDollarQuotesAsync();

        [Get("/operations/v1/get-percentages?type={type}")]
        Task<NewApiResponse<List<PercentageDto>>> GetPercentagesAsync(int? type);

        [Get("/operations/v1/api/Assista/v2/categories")]
        Task<NewApiResponse<List<Category>>> GetCategorysAsync();

        /// <summary>
        /// The route and the parameter order differ, which is fine because placeholders bind by
        /// name. isOutstanding is still sent when left at its false default. For example, take 10
        /// with skip 20 asks for the third page of ten.
        /// </summary>
        [Get("/operations/v1/api/Assista/v2/products?take={take}&skip={skip}&isOutstanding={isOutstanding}&categoryId={categoryId}")]
        Task<NewApiResponse<List<DiscountProduct>>> GetCouponsFromCategorysAsync(int take, int skip, int categoryId, bool isOutstanding = false);

        [Get("/operations/v1/api/Assista/v2/product/{productId}")]
        Task<NewApiResponse<DiscountProduct>> GetProductsDetailsAsync(int productId);

        [Post("/operations/v1/api/Assista/v2/benefit")]
        Task<NewApiResponse<Coupon>> ActivateCouponsAsync([Body(BodySerializationMethod.Serialized)] CouponHolderDto coupon);

        [Post("/operations/v1/api/Assista/v2/register-user")]
        Task<NewApiResponse<bool>> RegisterAsistaUserAsync([Body(BodySerializationMethod.Serialized)] AsistaUserHolderDto user);

        /// <summary>
        /// businessPartnerId is a long, while the other ids here are int.
        /// </summary>
        [Get("/operations/v1/api/Assista/v2/coupons?businessPartnerId={businessPartnerId}")]
        Task<NewApiResponse<List<Coupon>>> GetCouponsAsync(long businessPartnerId);

        /// <summary>
        /// The coordinates are passed as strings and inserted into the query as given.
        /// </summary>
        [Get("/operations/v1/api/Assista/v2/nearby-products?latitude={latitude}&longitude={longitude}&categoryId={categoryId}")]
        Task<NewApiResponse<List<DiscountProduct>>> GetNervyProductsAsync(string latitude, string longitude, int categoryId);

        [Get("/operations/v1/api/Assista/v2/subcategories?categoryId={categoryId}")]
        Task<NewApiResponse<List<Category>>> GetSubCategorysAsync(int categoryId);
    }
}
