/*
 * Feeds ApiExceptionManager one Refit ApiException at a time, built from a request and a response
 * with a chosen status and body, and checks which exception type and message it throws back. The
 * status picks the type. When the JSON error body parses, it supplies the message or the code.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.Exceptions;
using Refit;
using Xunit;

namespace PelreRio.Tests
{
    public class ApiExceptionManagerTests
    {
        private const string Body = "{\"errorMessage\":\"Invalid password\",\"result\":\"error\",\"httpCode\":409}";

        /// <summary>
        /// Record.ExceptionAsync returns what the handler threw, or null if nothing was thrown,
        /// which the callers' IsType checks would reject.
        /// </summary>
        private static async Task<Exception> HandleAsync(HttpStatusCode statusCode, string body = Body)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://127.0.0.1/authentication/v1/login");
            var response = new HttpResponseMessage(statusCode) { Content = new StringContent(body), RequestMessage = request };
            var apiException = await ApiException.Create(request, HttpMethod.Post, response, new RefitSettings(new NewtonsoftJsonContentSerializer()));

            return await Record.ExceptionAsync(() => new ApiExceptionManager().HandleHttpStatusCodeAsync<bool>(apiException));
        }

        [Theory]
        [InlineData(HttpStatusCode.BadRequest)]
        [InlineData(HttpStatusCode.NotFound)]
        public async Task BadRequestAndNotFoundCarryTheServerMessage(HttpStatusCode statusCode)
        {
            var ex = Assert.IsType<NotFoundException>(await HandleAsync(statusCode));
            Assert.Equal("Invalid password", ex.Message);
        }

        [Theory]
        [InlineData(HttpStatusCode.Unauthorized)]
        [InlineData(HttpStatusCode.Forbidden)]
        public async Task AuthenticationFailuresCarryTheBody(HttpStatusCode statusCode)
        {
            var ex = Assert.IsType<ServiceAuthenticationException>(await HandleAsync(statusCode));
            Assert.Equal(Body, ex.Message);
        }

        /// <summary>
        /// 418 is not one of the mapped statuses, so the HttpCode comes from the body's httpCode,
        /// 409, and not from the response.
        /// </summary>
        [Fact]
        public async Task OtherCodesTakeTheCodeFromTheBody()
        {
            var ex = Assert.IsType<HttpRequestExceptionEx>(await HandleAsync((HttpStatusCode)418));
            Assert.Equal((HttpStatusCode)409, ex.HttpCode);
        }

        /// <summary>
        /// An HTML or empty body still yields the exception of the status. 500 gives the fixed
        /// message, and 502 with no body keeps the response's own code.
        /// </summary>
        [Fact]
        public async Task ABodyThatIsNotTheErrorModelStillGivesTheExceptionOfTheStatus()
        {
            Assert.Equal("Internal server error", (await HandleAsync(HttpStatusCode.InternalServerError, "<html>Server Error</html>")).Message);
            Assert.IsType<NotFoundException>(await HandleAsync(HttpStatusCode.NotFound, ""));
            Assert.Equal(HttpStatusCode.BadGateway, Assert.IsType<HttpRequestExceptionEx>(await HandleAsync(HttpStatusCode.BadGateway, "")).HttpCode);
        }
    }
}
