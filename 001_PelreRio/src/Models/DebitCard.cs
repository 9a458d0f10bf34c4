/*
 * Debit card exchanged as camelCase JSON: bin, last four digits, brand, bank code, and an
 * expiration date that Json.NET parses into a DateTime.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models
{
    public class DebitCard
    {
        [JsonProperty("bin")]
        public string Bin { get; set; }

        [JsonProperty("lastFourDigits")]
        public string LastFourDigits { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("expirationDate")]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty("bankCode")]
        public string BankCode { get; set;}
    }
}
