/*
 * Percentage kinds with explicit values Bonus 1 and Commission 2, so 0 names no member.
 */
namespace PelreRio.Enums
{
    public enum PercentageTypeEnum
    {
        Bonus = 1,
        Commission = 2
    }
}
