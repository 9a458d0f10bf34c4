/*
 * Response to a card request, holding a numeric code, its description text and a denunciation code
 * string.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card
{
    public class CardResponseDto
    {
        [JsonProperty("code")]
        public long Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("denunciationCode")]
        public string DenunciationCode { get; set; }
    }
}
