/*
 * Request fields for linking a card to a user, serialized under the property names as written.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card
{
    public class CardLinkRequest
    {
        public string UserId { get; set; }

        public string Pan { get; set; }

        public string FourthLineCode { get; set; }

        public string NameAndLastName { get; set; }
    }
}
