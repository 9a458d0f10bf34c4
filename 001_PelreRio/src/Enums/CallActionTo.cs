/*
 * Action targets with explicit values running from CashIn at 1 to Config at 7.
 */
namespace PelreRio.Enums
{
    public enum CallActionTo
    {
        CashIn = 1,

        CashOut = 2,

        Send = 3,

        Request = 4,

        Profile = 5,

        Movements = 6,

        Config = 7
    }
}
