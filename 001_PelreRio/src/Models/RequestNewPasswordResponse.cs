/*
 * Reply to a new-password request from camelCase JSON, giving the user's name, last name and email
 * together with a password reset token.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class RequestNewPasswordResponse
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("passwordResetToken")]
        public string PasswordResetToken { get; set; }
     }
}
