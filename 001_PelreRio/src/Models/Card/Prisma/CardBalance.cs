/*
 * Card balance amounts in one currency, all held as doubles.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class CardBalance
    {
        [JsonProperty("currencyCode")]
        public string CurrencyCode { get; set; }

        [JsonProperty("ledger")]
        public double Ledger { get; set; }

        [JsonProperty("available")]
        public double Available { get; set; }

        [JsonProperty("credit")]
        public double Credit { get; set; }

        /// <summary>
        /// Named BalanceBalance in code but read from and written to the "balance" key.
        /// </summary>
        [JsonProperty("balance")]
        public double BalanceBalance { get; set; }

    }
}
