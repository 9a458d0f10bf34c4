/*
 * Wraps calls to the IOperationsApi REST interface in async methods for dollar quotes,
 * percentages, categories, discount products and coupons. Every method follows the same path:
 * GetRestServiceFor<IOperationsApi>() from the base service supplies the client, and the API call
 * is handed as a lambda to the inherited ExecuteRequest. The method then returns the Data of that
 * result unchanged. The class keeps no state beyond what its constructor hands to the base, so the
 * methods can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;
using PelreRio.Models.Benefits;

namespace PelreRio.Services
{
    public class OperationsService : PelreRioBaseService, IOperationsService
    {
        /// <summary>
        /// Only forwards the shared HTTP client and exception manager to PelreRioBaseService; this
        /// class declares no fields of its own.
        /// </summary>
        public OperationsService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        { 

        }
        public async Task<DollarQuote> GetDollarQuotesAsync()
        {
            // The API call is given as a lambda rather than an already started task, so
            // ExecuteRequest controls when it is invoked. ConfigureAwait(false) lets the rest of
            // the method resume off the caller's synchronization context.
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetDollarQuotesAsync()).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// type is nullable and is forwarded as is, so a null value reaches the API call unchanged.
        /// </summary>
        public async Task<List<PercentageDto>> GetPercentagesAsync(int? type)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetPercentagesAsync(type)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<List<Category>> GetCategorysAsync()
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetCategorysAsync()).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// All four arguments go straight to the API call; isOutstanding is false unless the caller
        /// sets it.
        /// </summary>
        public async Task<List<DiscountProduct>> GetCouponsFromCategorysAsync(int take, int skip, int categoryId, bool isOutstanding = false)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetCouponsFromCategorysAsync(take, skip, categoryId, isOutstanding)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<DiscountProduct> GetProductsDetailsAsync(int productId)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetProductsDetailsAsync(productId)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<Coupon> ActivateCouponsAsync(CouponHolderDto coupon)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().ActivateCouponsAsync(coupon)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<bool> RegisterAsistaUserAsync(AsistaUserHolderDto user)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().RegisterAsistaUserAsync(user)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<List<Coupon>> GetCouponsAsync(long businessPartnerId)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetCouponsAsync(businessPartnerId)).ConfigureAwait(false);

            return res.Data;
        }

        /// <summary>
        /// Latitude and longitude are passed as strings, so any number formatting is left to the
        /// caller.
        /// </summary>
        public async Task<List<DiscountProduct>> GetNervyProductsAsync(string latitude, string longitude, int categoryId)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetNervyProductsAsync(latitude,longitude,categoryId)).ConfigureAwait(false);

            return res.Data;
        }

        public async Task<List<Category>> GetSubCategorysAsync(int categoryId)
        {
            var res = await ExecuteRequest(
                () => GetRestServiceFor<IOperationsApi>().GetSubCategorysAsync(categoryId)).ConfigureAwait(false);

            return res.Data;
        }
    }
}
