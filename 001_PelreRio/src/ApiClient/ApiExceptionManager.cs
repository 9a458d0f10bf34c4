using System;
using System.Threading.Tasks;
using PelreRio.Exceptions;
using Refit;

namespace PelreRio.ApiClient
{
    /// <summary>
    /// Manejo de excepciones
    /// </summary>
    public class ApiExceptionManager : IApiExceptionManager
    {
        /// <summary>
        /// Manejar error HTTP y dar información detallada
        /// </summary>
        public async Task HandleHttpStatusCodeAsync(ApiException ex)
        {
            // The body is parsed as the error model before the status is checked, so every branch
            // below can read it.
            // When the body is not the error model it is left null.
            Models.PelreRioApiErrorResponse badResponse = null;
            try
            {
                badResponse = await ex.GetContentAsAsync<Models.PelreRioApiErrorResponse>();
            }
            catch (Exception)
            {
            }
            switch (ex.StatusCode)
            {
                case System.Net.HttpStatusCode.NotFound:
                // A bad request is reported as not found, carrying the server's error message.
                case System.Net.HttpStatusCode.BadRequest:
                    throw new NotFoundException(badResponse?.ErrorMessage, ex);

                case System.Net.HttpStatusCode.Forbidden:
                case System.Net.HttpStatusCode.Unauthorized:
                    // Authentication failures carry the raw response body, not the parsed message.
                    throw new ServiceAuthenticationException(ex.Content);

                case System.Net.HttpStatusCode.InternalServerError:
                    throw new Exception("Internal server error", ex);

                default:
                    // Codes not listed above take their status from the parsed body rather than
                    // from the HTTP response itself, unless the body is not the error model.
                    throw new HttpRequestExceptionEx(badResponse == null ? ex.StatusCode : (System.Net.HttpStatusCode)badResponse.HttpCodeStatus, ex.Content);
            }
        }

        public async Task<T> HandleHttpStatusCodeAsync<T>(ApiException ex)
        {
            // Every path of the call above throws, so the default value is never returned.
            await HandleHttpStatusCodeAsync(ex).ConfigureAwait(false);
            return default(T);
        }
    }

}
