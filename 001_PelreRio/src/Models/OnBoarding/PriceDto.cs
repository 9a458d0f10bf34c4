/*
 * One amount band, from MinimumAmount to MaximumAmount, with its Percentage, all decimal and under
 * camelCase JSON keys.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PelreRio.Models.OnBoarding
{
    public class PriceDto
    {
        [JsonProperty("minimumAmount")]
        public decimal MinimumAmount { get; set; }

        [JsonProperty("maximumAmount")]
        public decimal MaximumAmount { get; set; }

        [JsonProperty("percentage")]
        public decimal Percentage { get; set; }
    }
}
