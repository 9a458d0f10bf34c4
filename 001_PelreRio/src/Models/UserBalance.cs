/*
 * A user's name with a balance that stays null when the JSON omits it or sends null.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models
{
    public class UserBalance
    {
        [JsonProperty("balance")]
        public Nullable<decimal> Balance { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
