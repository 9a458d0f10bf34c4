/*
 * Newtonsoft.Json mappings for an authorization report. AuthorizationDetails wraps an
 * "authorizations" object, which pairs a TotalsAuthorizations counter block with a list of
 * AuthorizationsDetail entries, one per authorization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelreRio.Models
{
    public class AuthorizationDetails
    {
        [JsonProperty("authorizations")]
        public Authorizations Authorizations { get; set; }
    }

    public class Authorizations
    {
        [JsonProperty("totals")]
        public TotalsAuthorizations Totals { get; set; }

        [JsonProperty("authorizationsDetails")]
        public List<AuthorizationsDetail> AuthorizationsDetails { get; set; }
    }

    public class AuthorizationsDetail
    {
        [JsonProperty("merchantCode")]
        public string MerchantCode { get; set; }

        [JsonProperty("transactionType")]
        public string TransactionType { get; set; }

        /// <summary>
        /// Json.NET parses this value into a DateTime, so the payload's text must be in a form it
        /// reads as a date.
        /// </summary>
        [JsonProperty("date")]
        public System.DateTime Date { get; set; }

        /// <summary>
        /// Held as a double, so amounts are binary floating point rather than decimal.
        /// </summary>
        [JsonProperty("amount")]
        public double Amount { get; set; }

        [JsonProperty("international")]
        public bool International { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("authorizationType")]
        public string AuthorizationType { get; set; }
    }
}
