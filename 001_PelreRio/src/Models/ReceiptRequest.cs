/*
 * Asks for a receipt by its reference code.
 */
namespace PelreRio.Models
{

    public class ReceiptRequest
    {
        public string ReferenceCode { get; set; }
    }
}
