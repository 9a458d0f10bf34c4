/*
 * An HttpClientHandler that adds headers to every outgoing request before handing it to the
 * network. It asks secure storage for the API key on each send, so a key stored or removed later
 * applies to the next request.
 */
using PelreRio.SecureRepository;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PelreRio.ApiClient
{
    public class AuthenticatedHttpClientHandler : HttpClientHandler
    {
        private readonly ISecureStorageRepository _secureStorageRepository;

        public AuthenticatedHttpClientHandler(ISecureStorageRepository secureStorageRepository)
        {
            _secureStorageRepository = secureStorageRepository;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The key is read twice, once for this check and again for the header. When it is null
            // or empty, the request goes out without an ApiKey header.
            if (!string.IsNullOrEmpty(await _secureStorageRepository.GetApiKey()))
            {
                request.Headers.Add("ApiKey", await _secureStorageRepository.GetApiKey());
            }
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
