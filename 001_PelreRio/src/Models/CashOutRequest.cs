/*
 * JSON body for a cash-out request, carrying a decimal amount range from and to.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class CashOutRequest
    {
        [JsonProperty("AmountFrom")]
        public decimal AmountFrom { get; set; }

        [JsonProperty("AmountTo")]
        public decimal AmountTo { get; set; }
    }
}
