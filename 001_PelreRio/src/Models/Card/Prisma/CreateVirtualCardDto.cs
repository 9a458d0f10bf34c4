/*
 * Lowercase property names serialize exactly as written, with no key mapping.
 */
namespace PelreRio.Models.Card.Prisma
{
    public class CreateVirtualCardDto
    {
        public string cardHolderId { get; set; }

        public string promotionCode { get; set; }
    }
}
