/*
 * JSON payload for linking a card, mapping each property to a camelCase name through Newtonsoft
 * attributes: card number, holder id, last four digits, fourth-line code and promotion code.
 */
namespace PelreRio.Models.Card.Prisma
{
    public class LinkCard
    {
        [Newtonsoft.Json.JsonProperty("pan")]
        public string Pan { get; set; }
        [Newtonsoft.Json.JsonProperty("cardHolderId")]
        public string CardHolderId { get; set; }
        [Newtonsoft.Json.JsonProperty("lastFour")]
        public string LastFour { get; set; }
        [Newtonsoft.Json.JsonProperty("fourthLineCode")]
        public string FourthLineCode { get; set; }
        [Newtonsoft.Json.JsonProperty("promotionCode")]
        public string PromotionCode { get; set; }
    }
}
