/*
 * Gives the derived API services Refit clients built on the shared IAppHttpClient. It also wraps
 * their calls so that Refit's ApiException is handed to IApiExceptionManager. Exceptions of any
 * other type pass through the wrappers unchanged.
 */
using System;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using Refit;

namespace PelreRio.Services
{
    /// <summary>
    /// Base of the API services: Refit clients on the app's HttpClient, and API errors turned into
    /// the app's exceptions.
    /// </summary>
    public abstract class PelreRioBaseService
    {
        private readonly IAppHttpClient _httpClient;
        private readonly IApiExceptionManager _apiExceptionManager;

        protected PelreRioBaseService(IAppHttpClient httpClient, IApiExceptionManager apiExceptionManager)
        {
            _httpClient = httpClient;
            _apiExceptionManager = apiExceptionManager;
        }

        protected T GetRestServiceFor<T>()
            => RestService.For<T>(_httpClient.HttpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));

        protected async Task<T> ExecuteRequest<T>(Func<Task<T>> request)
        {
            try
            {
                // ConfigureAwait(false) keeps this wait off the caller's synchronization context.
                return await request().ConfigureAwait(false);
            }
            catch (ApiException ex)
            {
                // On an ApiException, the caller gets whatever HandleHttpStatusCodeAsync yields
                // for it instead of the response.
                return await _apiExceptionManager.HandleHttpStatusCodeAsync<T>(ex).ConfigureAwait(false);
            }
        }

        protected async Task ExecuteRequest(Func<Task> request)
        {
            try
            {
                await request().ConfigureAwait(false);
            }
            catch (ApiException ex)
            {
                await _apiExceptionManager.HandleHttpStatusCodeAsync(ex).ConfigureAwait(false);
            }
        }
    }
}
