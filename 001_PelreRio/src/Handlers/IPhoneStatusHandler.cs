/*
 * Reports as a boolean whether the app is in the foreground.
 */
namespace PelreRio.Handlers
{
    public interface IPhoneStatusHandler
    {
        bool AppIsInForeground();
    }
}
