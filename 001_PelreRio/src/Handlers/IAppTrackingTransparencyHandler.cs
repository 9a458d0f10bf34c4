/*
 * Requests or checks tracking permission, and both calls return a Xamarin.Essentials
 * PermissionStatus.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelreRio.Handlers
{
	public interface IAppTrackingTransparencyHandler
	{
		Task<PermissionStatus> RequestTrackingPermissionAsync();

		Task<PermissionStatus> CheckStatusAsync();
	}
}
