/*
 * Builds one HttpClient whose requests pass through a logging handler and then the API-key
 * handler, all resolved against a fixed base address.
 */
using System;
using System.Net.Http;
using PelreRio.SecureRepository;

namespace PelreRio.ApiClient
{
    public class AppHttpClient : IAppHttpClient
    {
        /// <summary>
        /// Read once when the type is initialized; the fallback address applies when the variable
        /// is unset.
        /// </summary>
        private static readonly string BaseUrl = Environment.GetEnvironmentVariable("PELRERIO_API_URL") ?? "https://api-wallet-prd.example";

        public AppHttpClient()
        {
            var secureRepo = TypeLocator.Resolve<ISecureStorageRepository>();
            HttpClient = new HttpClient(new HttpLoggingHandler(new AuthenticatedHttpClientHandler(secureRepo)))
            {   
                BaseAddress = new Uri(BaseUrl),
                MaxResponseContentBufferSize = int.MaxValue
            };
        }

        public HttpClient HttpClient { get; }
    }
}
