/*
 * Card link response in which only Pan overrides its JSON key.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models.Card
{
    public class CardLinkResponseDto
    {
        /// <summary>
        /// Filled from the "lastFourDigits" key, so it carries whatever that key holds.
        /// </summary>
        [JsonProperty("lastFourDigits")]
        public string Pan { get; set; }
        
        public string FourthLineCode { get; set; }
        
        public DateTime AppLinkDate { get; set; }

    }
}
