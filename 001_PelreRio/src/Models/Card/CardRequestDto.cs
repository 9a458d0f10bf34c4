/*
 * Card request body for Newtonsoft.Json, in which null optional fields are left out of the output.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PelreRio.Models.Card
{
    public class CardRequestDto
    {
        /// <summary>
        /// RepositionCode and AddressCode start with fixed defaults, so they are sent unless a
        /// caller sets them to null.
        /// </summary>
        [JsonProperty("repositionCode", NullValueHandling = NullValueHandling.Ignore)]
        public string RepositionCode { get; set; } = "SR";

        [JsonProperty("addressCode", NullValueHandling = NullValueHandling.Ignore)]
        public string AddressCode { get; set; } = "S";

        [JsonProperty("cardNumber")]
        public long CardNumber { get; set; }

        [JsonProperty("dateLost", NullValueHandling = NullValueHandling.Ignore)]
        public string DateLost { get; set; }

        /// <summary>
        /// As a non-nullable bool it is never null, so it is always written, and it is false unless
        /// set.
        /// </summary>
        [JsonProperty("documentLost", NullValueHandling = NullValueHandling.Ignore)]
        public bool DocumentLost { get; set; }

        [JsonProperty("reason", NullValueHandling = NullValueHandling.Ignore)]
        public string Reason { get; set; }
    }
}
