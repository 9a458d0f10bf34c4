/*
 * One card movement read from JSON, with its date kept as raw text.
 */
using System;

namespace PelreRio.Models.Card.Prisma
{
    public class TransactionDto
    {
        [Newtonsoft.Json.JsonProperty("merchantName")]
        public string MerchantName { get; set; }

        [Newtonsoft.Json.JsonProperty("amount")]
        public Double Amount { get; set; }

        [Newtonsoft.Json.JsonProperty("date")]
        public string Date { get; set; }

        [Newtonsoft.Json.JsonProperty("movementType")]
        public string MovementType { get; set; }

        [Newtonsoft.Json.JsonProperty("currency")]
        public string Currency { get; set; }

        /// <summary>
        /// 032 is the ISO 4217 numeric code for the Argentine peso; any other value, null included,
        /// shows as "USS ".
        /// </summary>
        public string CurrencyDisplay => (Currency == "032") ? "ARS " : "USS ";
    }
}
