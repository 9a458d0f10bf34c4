/*
 * Facebook profile read from snake_case JSON: email, first and last name, and a picture whose
 * details sit inside its nested Data object.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class FacebookProfile
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("picture")]
        public FacebookPicture Picture { get; set; }
    }
}
