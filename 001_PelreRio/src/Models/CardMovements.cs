/*
 * Newtonsoft.Json mappings for a card-movements report. The root CardMovementsDetail holds a
 * "movements" object, a Movements, which carries report-wide totals and a "cards" list. Each
 * CardMovements entry repeats the totals for one card number and holds its own "movements" list of
 * CardMovementsDetails. Each of those may carry a PromoDetail. The class names are close:
 * CardMovementsDetail is the root wrapper, while CardMovementsDetails is a single movement line.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelreRio.Models
{

    public class CardMovements
    {
        [JsonProperty("cardNumber")]
        public string CardNumber { get; set; }

        [JsonProperty("totalDollarPurchaseMovements")]
        public long TotalDollarPurchaseMovements { get; set; }

        [JsonProperty("totalPurchaseMovements")]
        public long TotalPurchaseMovements { get; set; }

        /// <summary>
        /// The element type is CardMovementsDetails, the single movement line, not the
        /// CardMovementsDetail root.
        /// </summary>
        [JsonProperty("movements")]
        public List<CardMovementsDetails> Movements { get; set; }
    }

    public class CardMovementsDetail
    {
        [JsonProperty("movements")]
        public Movements Movements { get; set; }
    }

    public class CardMovementsDetails
    {
        [JsonProperty("merchantName")]
        public string MerchantName { get; set; }

        [JsonProperty("merchantCode")]
        public string MerchantCode { get; set; }

        /// <summary>
        /// Held as a double, unlike the long counters elsewhere in this report.
        /// </summary>
        [JsonProperty("amount")]
        public double Amount { get; set; }

        [JsonProperty("movementDate")]
        public System.DateTime MovementDate { get; set; }

        [JsonProperty("currencyType")]
        public string CurrencyType { get; set; }

        [JsonProperty("promoDetail")]
        public PromoDetail PromoDetail { get; set; }
    }

    public class Movements
    {
        [JsonProperty("totals")]
        public TotalsMovements Totals { get; set; }

        [JsonProperty("cards")]
        public List<CardMovements> Cards { get; set; }
    }

    /// <summary>
    /// All discount figures are typed long, so they hold whole numbers only.
    /// </summary>
    public class PromoDetail
    {
        [JsonProperty("campaignCode")]
        public string CampaignCode { get; set; }

        [JsonProperty("bankCampaignCode")]
        public string BankCampaignCode { get; set; }

        [JsonProperty("campaignDenomination")]
        public string CampaignDenomination { get; set; }

        [JsonProperty("userDiscountPercentage")]
        public long UserDiscountPercentage { get; set; }

        [JsonProperty("merchantDiscountPercentage")]
        public long MerchantDiscountPercentage { get; set; }

        [JsonProperty("userPromoBonif")]
        public long UserPromoBonif { get; set; }

        [JsonProperty("userDiscount")]
        public long UserDiscount { get; set; }

        [JsonProperty("merchantDiscount")]
        public long MerchantDiscount { get; set; }
    }

    /// <summary>
    /// The same counter pair that CardMovements also holds for each card, but here it sits under
    /// the report-level "totals" key.
    /// </summary>
    public class TotalsMovements
    {
        [JsonProperty("totalDollarPurchaseMovements")]
        public long TotalDollarPurchaseMovements { get; set; }

        [JsonProperty("totalPurchaseMovements")]
        public long TotalPurchaseMovements { get; set; }
    }
}
