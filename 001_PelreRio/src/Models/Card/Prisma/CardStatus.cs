/*
 * String state and reason payload, plus enums that name card statuses and change reasons.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class CardStatus
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }
    }

    /// <summary>
    /// Members carry the implicit values 0, 1 and 2 in order, so reordering them changes their
    /// numbers.
    /// </summary>
    public enum CardStatusChangeReasonType
    {
        LOST,

        STOLEN,

        ISSUER_INTERNAL_REASON
    }

    public enum CardStatusType
    {
        ACTIVE,

        SUSPENDED,

        BLOCKED
    }
}
