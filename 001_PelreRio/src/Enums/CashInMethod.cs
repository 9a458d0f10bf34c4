/*
 * Eight cash-in methods, from Debit at 0 to Paysafecard at 7.
 */
namespace PelreRio.Enums
{
    public enum CashInMethod
    {
        Debit,
        Credit,
        PayPal,
        SafetyPay,
        BoletoBancario,
        ToditoCash,
        SEPADirectDebit,
        Paysafecard
    }
}
