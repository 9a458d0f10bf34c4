/*
 * Nine movement kinds, numbered 0 for CashIn through 8 for Exchange.
 */
namespace PelreRio.Enums
{
    public enum MovementType
    {
        CashIn,
        CashOut,
        Send,
        Received,
        Consumption,
        Charge,
        DollarDepot,
        TransferReceived,
        Exchange
    }
}
