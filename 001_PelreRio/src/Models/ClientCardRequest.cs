/*
 * Combines a client's document type, number and gender with a card's bin, last four digits and
 * bank code.
 */
namespace PelreRio.Models
{
    public class ClientCardRequest
    {
		public string DocumentType { get; set; }
		public string DocumentNumber { get; set; }
		public string Gender { get; set; }
		public long Bin { get; set; }
		public string LastFourDigits { get; set; }
		public string BankCode { get; set; }
	}
}
