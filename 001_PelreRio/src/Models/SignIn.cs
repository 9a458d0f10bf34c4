/*
 * JSON body with the email and password used to sign in.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class SignIn
    {
        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }
    }
}
