/*
 * Mirrors IOperationsApi method for method, returning payloads directly instead of NewApiResponse
 * wrappers, for dollar quotes, percentages and the Assista benefits catalogue. Several signatures
 * spell out full namespaces even though PelreRio.Models and PelreRio.Models.Benefits are imported.
 */
using PelreRio.Models;
using PelreRio.Models.Benefits;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IOperationsService
    {
        Task<DollarQuote> GetDollarQuotesAsync();

        Task<System.Collections.Generic.List<PelreRio.Models.PercentageDto>> GetPercentagesAsync(int? type);

        Task<System.Collections.Generic.List<PelreRio.Models.Benefits.Category>> GetCategorysAsync();

        /// <summary>
        /// Keeps the API's parameter order and its false default for isOutstanding, so callers may
        /// leave that argument out.
        /// </summary>
        Task<System.Collections.Generic.List<PelreRio.Models.Benefits.DiscountProduct>> GetCouponsFromCategorysAsync(int take, int skip, int categoryId, bool isOutstanding = false);

        Task<DiscountProduct> GetProductsDetailsAsync(int productId);

        Task<PelreRio.Models.Benefits.Coupon> ActivateCouponsAsync(PelreRio.Models.Benefits.CouponHolderDto coupon);

        Task<bool> RegisterAsistaUserAsync(PelreRio.Models.Benefits.AsistaUserHolderDto user);

        Task<System.Collections.Generic.List<PelreRio.Models.Benefits.Coupon>> GetCouponsAsync(long businessPartnerId);

        Task<List<DiscountProduct>> GetNervyProductsAsync(string latitude, string longitude, int categoryId);

        Task<List<Category>> GetSubCategorysAsync(int categoryId);
    }
}
