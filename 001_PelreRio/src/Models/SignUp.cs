/*
 * Registration body with name, last name, email, password, phone and profile picture, plus flags
 * that mark a social-network or Apple sign-up and the Apple user id. Keys mix PascalCase and
 * camelCase, so renaming a JsonProperty changes the wire format.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class SignUp
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("PhoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("ProfilePicture")]
        public string ProfilePicture { get; set; }

        [JsonProperty("appleSignInUserId")]
        public string AppleSignInUserId { get; set; }

        [JsonProperty("IsFromSocialNetwork")]
        public bool IsFromSocialNetwork { get; set; }

        [JsonProperty("isFromAppleSignIn")]
        public bool IsFromAppleSignIn { get; set; }
    }
}
