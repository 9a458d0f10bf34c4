/*
 * Single-field wrapper carrying a card state string under "state".
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class CardState
    {
        [JsonProperty("state")]
        public string State { get; set; }
    }
}
