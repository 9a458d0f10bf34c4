/*
 * Error body read from JSON, whose "httpCode" is a plain int, unlike the HttpStatusCode in
 * NewApiResponse.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class PelreRioApiErrorResponse
    {
        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("result")]
        public string Result { get; set; }

        [JsonProperty("httpCode")]
        public int HttpCodeStatus { get; set; }
    }

}
