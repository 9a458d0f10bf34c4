/*
 * Contact entry. Id has no JsonProperty, so it serializes as "Id", and the other keys are set
 * explicitly to the same PascalCase names as their properties.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class Contact
    {
        public string Id { get; set; }

        [JsonProperty("DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty("EmailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("PhoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("IsPelreRioUser")]
        public bool IsPelreRioUser { get; set; }
    }
}
