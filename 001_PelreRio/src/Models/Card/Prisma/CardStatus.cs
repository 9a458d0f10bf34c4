using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    /// <summary>
    /// A state with the reason for it.
    /// </summary>
    public class CardStatus
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
