/*
 * Login reply whose only content is the PelreRioUser under the User key.
 */
using PelreRio.Enums;
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class LoginResponse
    {
        [JsonProperty("User")]
        public PelreRioUser User { get; set; }
    }
}
