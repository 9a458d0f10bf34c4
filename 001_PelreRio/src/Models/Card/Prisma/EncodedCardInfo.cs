/*
 * Wraps one encoded string payload under the "data" key.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class EncodedCardInfo
    {
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
