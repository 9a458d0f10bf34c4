/*
 * User profile exchanged as JSON with PascalCase keys: id, name, last name, email, phone number,
 * profile picture, and an email confirmation status that is deserialized into the
 * UserDataVerificationStatus enum.
 */
using PelreRio.Enums;
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class PelreRioUser
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("PhoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("ProfilePicture")]
        public string ProfilePicture { get; set; }

        [JsonProperty("EmailConfirmationStatus")]
        public UserDataVerificationStatus EmailConfirmationStatus { get; set; }
    }
}
