/*
 * Generic API envelope holding an error message, result text and an HTTP status code, with the
 * typed subclass adding Data.
 */
using System.Net;

namespace PelreRio.Models
{
    public class NewApiResponse
    {
        public string ErrorMessage { get; set; }

        public string Result { get; set; }

        public HttpStatusCode HttpCode { get; set; }
    }

    public class NewApiResponse<T> : NewApiResponse
    {
        public T Data { get; set; }
    }
}
