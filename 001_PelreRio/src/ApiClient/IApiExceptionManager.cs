using Refit;
using System.Threading.Tasks;

namespace PelreRio.ApiClient
{
    /// <summary>
    /// Implementa este contracto para re-usar en tu Api REST
    /// </summary>
    public interface IApiExceptionManager
    {
        Task HandleHttpStatusCodeAsync(ApiException ex);
        /// <summary>
        /// This overload is for call sites that must yield a value, and it throws the same
        /// exceptions as the other overload.
        /// </summary>
        Task<T> HandleHttpStatusCodeAsync<T>(ApiException ex);
    }

}
