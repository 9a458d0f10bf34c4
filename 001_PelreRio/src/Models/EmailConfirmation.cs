/*
 * JSON body pairing an email address with its email confirmation token.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class EmailConfirmation
    {
        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("EmailConfirmationToken")]
        public string EmailConfirmationToken { get; set; }
    }
}
