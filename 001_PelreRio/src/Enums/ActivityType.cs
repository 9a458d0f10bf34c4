/*
 * Activity filter with three members, numbered 0 to 2 by default.
 */
namespace PelreRio.Enums
{
    public enum ActivityType
    {
        All,
        Send,
        Receibed
    }
}
