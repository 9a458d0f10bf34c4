/*
 * Transaction result under camelCase keys: user ids, name, email, currency, transaction id, status
 * and auth code. Amount and ResponseTimeStamp are strings, so deserializing parses no number or
 * date, and callers must parse them themselves.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Transactions
{

    public class NuveiDto
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userIdNumber")]
        public string UserIdNumber { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("transactionID")]
        public string TransactionID { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("authCode")]
        public string AuthCode { get; set; }

        [JsonProperty("responseTimeStamp")]
        public string ResponseTimeStamp { get; set; }
    }
}
