/*
 * Exchange rate kinds with explicit values: Oficial 0 and Blue 1.
 */
namespace PelreRio.Enums
{
    public enum DollarExchangeRate
    {
        Oficial = 0,
        Blue = 1
    }
}
