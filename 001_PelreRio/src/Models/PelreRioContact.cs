/*
 * Contact under camelCase keys: user id, email, name, last name, phone and whether onboarding is
 * approved. That flag is false when its key is absent.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{

    public class PelreRioContact
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("hasOnboardingApproved")]
        public bool HasOnboardingApproved { get; set; }
    }
}
