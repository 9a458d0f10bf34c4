/*
 * Card details returned as strings, including the expiration date, which is not parsed into a date
 * here.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class CardDetails
    {
        [JsonProperty("cvv2")]
        public string Cvv2 { get; set; }

        [JsonProperty("pan")]
        public string Pan { get; set; }

        [JsonProperty("expirationDate")]
        public string ExpirationDate { get; set; }
    }
}
