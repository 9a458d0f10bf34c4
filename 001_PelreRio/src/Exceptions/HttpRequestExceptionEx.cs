using System.Net;
using System.Net.Http;

namespace PelreRio.Exceptions
{
    /// <summary>
    /// Any other failed request, with the status code the server gave in its body.
    /// </summary>
    public class HttpRequestExceptionEx : HttpRequestException
    {
        public HttpRequestExceptionEx(HttpStatusCode httpCode, string content) : base(content)
        {
            HttpCode = httpCode;
        }

        public HttpStatusCode HttpCode { get; }
    }
}
