/*
 * Newtonsoft.Json mapping of an "availables" object into Balance. Its three credit figures are
 * kept as strings, exactly as the payload sends them, and nothing here parses them as numbers.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{

    public class Balance
    {
        [JsonProperty("availablePurchaseCredit")]
        public string AvailablePurchaseCredit { get; set; }

        [JsonProperty("availableInstalmentsPurchaseCredit")]
        public string AvailableInstalmentsPurchaseCredit { get; set; }

        [JsonProperty("availableAdvanceCredit")]
        public string AvailableAdvanceCredit { get; set; }
    }

    public class BalanceDetails
    {
        [JsonProperty("availables")]
        public Balance Availables { get; set; }
    }

}
