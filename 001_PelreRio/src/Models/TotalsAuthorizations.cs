/*
 * Two long counters under the "totals" key of an authorization report, mirrored by TotalsMovements
 * for movements.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class TotalsAuthorizations
    {
        [JsonProperty("totalDollarPurchaseAuthorizations")]
        public long TotalDollarPurchaseAuthorizations { get; set; }

        [JsonProperty("totalPurchaseAuthorizations")]
        public long TotalPurchaseAuthorizations { get; set; }
    }
}
