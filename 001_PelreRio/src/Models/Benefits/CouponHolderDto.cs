/*
 * Carries one coupon request: a product and quantity, plus the requester's phone, member id and
 * mail.
 */
namespace PelreRio.Models.Benefits {
    public class CouponHolderDto {

        public string productId { get; set; }
        public int quantity { get; set; }
        public string @operator { get; set; }
        public string prefixCountry { get; set; }
        public string cellPhone { get; set; }
        public string memberId { get; set; }
        public string mail { get; set; }
    }
}
