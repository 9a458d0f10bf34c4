/*
 * Shipping status together with a location url and an identifier.
 */
namespace PelreRio.Models
{
    public class ShippingStatusDetail
    {
        public string Status { get; set; }

        public string LocationUrl { get; set; }

        public string Identifier { get; set; }
    }
}
