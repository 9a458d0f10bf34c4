/*
 * A DelegatingHandler placed in an HttpClient pipeline that writes a debug line with the method
 * and URI, passes the request to the inner handler, writes the status code it got back, and
 * returns that response unchanged.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PelreRio.ApiClient
{
    /// <summary>
    /// Writes each request and its response status to the debug output.
    /// </summary>
    public class HttpLoggingHandler : DelegatingHandler
    {
        public HttpLoggingHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Debug.WriteLine($"Request: {request.Method} {request.RequestUri}");
            // If the inner handler throws, the exception passes through and no response line is
            // written.
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            Debug.WriteLine($"Response: {(int)response.StatusCode} {request.RequestUri}");
            return response;
        }
    }
}
