/*
 * Contract that exposes the configured HttpClient used for API calls.
 */
using System.Net.Http;

namespace PelreRio.ApiClient
{
    public interface IAppHttpClient
    {
        HttpClient HttpClient { get; }
    }
}
