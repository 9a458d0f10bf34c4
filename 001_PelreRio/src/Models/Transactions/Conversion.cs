/*
 * Currency conversion record: origin and target currency names with their decimal amounts, the
 * origin quote and an int bonus. It also holds both a long CardId and a string NewCardId for the
 * user.
 */
using System;

namespace PelreRio.Models.Transactions
{
    public class Conversion
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public long UserId { get; set; }
        public string UserIdNumber { get; set; }
        public string OriginCurrencyName { get; set; }
        public string TargetCurrencyName { get; set; }
        public decimal OriginCurrencyAmount { get; set; }
        public decimal TargetCurrencyAmount { get; set; }
        public decimal OriginCurrencyQuote { get; set; }
        public int Bonus { get; set; }
        public long CardId { get; set; }
        public string NewCardId { get; set; }
    }
}
