/*
 * Payment method choice: a display name and its int id.
 */
namespace PelreRio.Models
{
    public class PaymentMethodDto
    {
        public string Name { get; set; }
        public int PaymentMethodId { get; set; }
    }
}
