/*
 * One movement, holding a decimal amount, the id of the user it came from, and its date.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models
{
    public class UserMovements
    {
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("userFromId")]
        public string UserFromId { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }
    }
}
