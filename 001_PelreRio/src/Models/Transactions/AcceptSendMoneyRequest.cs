/*
 * Accepts or rejects a movement, identified by its reference code.
 */
namespace PelreRio.Models.Transactions
{
    public class AcceptSendMoneyRequest
    {
        public string MovementReferenceCode { get; set; }
        public bool Accept { get; set; }
    }
}
