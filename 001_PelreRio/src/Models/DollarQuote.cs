/*
 * Quote record built on BaseEntityModel. Compra is a decimal, which keeps exact base-10 digits,
 * and Bonus is an int.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models
{
    public class DollarQuote : BaseEntityModel
    {
        [JsonProperty("fecha")]
        public DateTime Fecha { get; set; }

        [JsonProperty("compra")]
        public decimal Compra { get; set; }

        [JsonProperty("bonus")]
        public int Bonus { get; set; }
    }
}
