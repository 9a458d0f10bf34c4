/*
 * Pairs a PaymentDto body with the Payer it belongs to.
 */
namespace PelreRio.Models
{
    public class PaymentRequest
    {
        public PaymentDto Payment { get; set; }
        public Payer Payer { get; set; }
    }
}
