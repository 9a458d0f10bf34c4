/*
 * Contract for app-wide state: an asynchronous Init, the install identifier, and a log level that
 * can be read and changed.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Enums;

namespace PelreRio.Services.Logger
{
    public interface IAppState
    {
        Task Init();

        Guid GetInstallId();

        AppLogLevel GetAppLogLevel();

        void SetAppLogLevel(AppLogLevel level);
    }
}
