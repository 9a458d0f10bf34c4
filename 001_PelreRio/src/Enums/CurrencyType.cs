/*
 * Currencies with explicit values USD 1 and ARS 2, so 0 names no member.
 */
namespace PelreRio.Enums
{
    public enum CurrencyType
    {
        USD = 1,
        ARS = 2
    }
}
