/*
 * Lists of bonus and fee bands. Both start as empty lists, so a payload that lacks either key
 * leaves an empty list, not null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelreRio.Models.OnBoarding
{
    public class Prices
    {
        [JsonProperty("bonus")]
        public List<PriceDto> Bonus { get; set; } = new List<PriceDto>();

        [JsonProperty("fee")]
        public List<PriceDto> Fee { get; set; }= new List<PriceDto>();

    }
}
