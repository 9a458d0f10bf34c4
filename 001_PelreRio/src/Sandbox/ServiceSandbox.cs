using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using PelreRio.Languages;
using PelreRio.Services.Dialogs;
using PelreRio.Services.Logger;
using PelreRio.Settings;

namespace PelreRio.Sandbox
{
    /// <summary>
    /// Runs a task and catches what it throws: the failure is logged, a loading indicator left
    /// open is closed, and a foreground run shows the error's message to the user.
    /// </summary>
    public class ServiceSandbox : IServiceSandbox
    {
        public async Task Run(Func<Task> task, bool isRunningInForeground = true)
        {
            try
            {
                await task();
            }
            catch (Exception ex)
            {
                var appSettings = TypeLocator.Resolve<IAppSettings>();
                TypeLocator.Resolve<ILoggerFactory>().Create<ILoggerService>(appSettings.TrackingTransparencyStatus).LogException(ex);
                TypeLocator.Resolve<IUserDialogs>().HideLoading();

                if (isRunningInForeground)
                {
                    await FreshIOC.Container.Resolve<IDialogService>().ShowErrorDialogAsync(AppResources.Attention, ex.Message);
                }
            }
        }
    }
}
