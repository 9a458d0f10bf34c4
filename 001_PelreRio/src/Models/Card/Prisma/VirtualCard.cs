/*
 * JSON shape of a virtual card: its identifier and card type, both strings.
 */
namespace PelreRio.Models.Card.Prisma
{
    public class VirtualCard
    {
        [Newtonsoft.Json.JsonProperty("cardId")]
        public string CardId { get; set; }
        [Newtonsoft.Json.JsonProperty("cardType")]
        public string CardType { get; set; }
    }
}
