/*
 * Factory contract that builds an instance of T from the given app-tracking-transparency
 * permission status.
 */
using Xamarin.Essentials;

namespace PelreRio.Services.Logger
{
    public interface ILoggerFactory
    {
        T Create<T>(PermissionStatus appTrackingTransparencystatus);
    }
}
