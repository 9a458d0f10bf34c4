/*
 * A single synchronous call that opens the app's settings, with no arguments.
 */
namespace PelreRio.Handlers
{
	public interface IAppSettingsHandler
	{
		void OpenAppSettings();
	}
}
