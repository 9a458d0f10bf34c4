/*
 * Reply to a lost or stolen card report: a numeric response code, a description, a denunciation
 * code, an address code and an amount, which is kept as a string.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class LostOrStolenCardResponse
    {
        [JsonProperty("responseCode")]
        public long ResponseCode { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("denunciationCode")]
        public string DenunciationCode { get; set; }

        [JsonProperty("address_code")]
        public string AddressCode { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }
    }
}
