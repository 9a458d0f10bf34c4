/*
 * JSON body for setting a new password: the account email, the new password and the reset token.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class ResetUserPassword
    {
        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("PasswordResetToken")]
        public string PasswordResetToken { get; set; }
    }
}
