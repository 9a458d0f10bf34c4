/*
 * JSON body carrying the old and new password for a password change.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class PasswordChange
    {
        [JsonProperty("oldPassword")]
        public string OldPassword { get; set; }

        [JsonProperty("newPassword")]
        public string NewPassword { get; set; }
    }
}
