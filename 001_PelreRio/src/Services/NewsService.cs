/*
 * Fetches the news list through the inherited ExecuteRequest and hands back the response Data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;

namespace PelreRio.Services
{
    public class NewsService : PelreRioBaseService, INewsService
    {
        public NewsService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {
        }

        /// <summary>
        /// Takes no arguments, so every caller receives the same request; the returned list is the
        /// response Data as is.
        /// </summary>
        public async Task<List<PelreRioNews>> GetNewsAsync()
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<INewsApi>().GetNewsAsync())
                .ConfigureAwait(false);
            return result.Data;
        }
    }
}
