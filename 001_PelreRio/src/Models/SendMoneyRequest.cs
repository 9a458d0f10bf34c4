/*
 * Transfer request holding a target contact id, a decimal amount and a concept, under keys that
 * match the property names.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class SendMoneyRequest
    {
        [JsonProperty("ContactIdTo")]
        public string ContactIdTo { get; set; }
        [JsonProperty("Amount")]
        public decimal Amount { get; set; }
        [JsonProperty("Concept")]
        public string Concept { get; set; }
    }
}
