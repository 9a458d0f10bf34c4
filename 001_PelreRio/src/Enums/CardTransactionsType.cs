/*
 * Seven uppercase card transaction kinds, numbered 0 to 6 by default.
 */
namespace PelreRio.Enums
{
    public enum CardTransactionsType
    {
        PURCHASE,

        WITHDRAWAL,

        REFUND,

        REVERSAL,

        VOID,

        TRANSFER,

        LOAD
    }
}
