/*
 * Wraps the new PIN string under the "pin" key.
 */
using Newtonsoft.Json;

namespace PelreRio.Models.Card.Prisma
{
    public class CreatePinDto
    {
        [JsonProperty("pin")]
        public string Pin { get; set; }
    }
}
