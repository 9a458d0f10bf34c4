/*
 * Holds the install id and the log level in memory after Init loads them from Xamarin.Essentials
 * Preferences. Until Init runs, the getters return Guid.Empty and Info.
 */
using System;
using System.Threading.Tasks;
using PelreRio.Enums;
using Xamarin.Essentials;

namespace PelreRio.Services.Logger
{
    /// <summary>
    /// Keeps the install id and the log level in preferences, so both survive restarts.
    /// </summary>
    public class AppState : IAppState
    {
        private const string InstallIdKey = "install_id";
        private const string LogLevelKey = "app_log_level";

        private Guid _installId;
        private AppLogLevel _appLogLevel = AppLogLevel.Info;

        public Task Init()
        {
            var installId = Preferences.Get(InstallIdKey, string.Empty);
            // A missing or unparsable stored id is replaced by a new Guid, which is saved so that
            // later starts keep the same id.
            if (!Guid.TryParse(installId, out _installId))
            {
                _installId = Guid.NewGuid();
                Preferences.Set(InstallIdKey, _installId.ToString());
            }

            // The level is stored as its int value and cast back here.
            _appLogLevel = (AppLogLevel)Preferences.Get(LogLevelKey, (int)AppLogLevel.Info);
            return Task.CompletedTask;
        }

        public Guid GetInstallId() => _installId;

        public AppLogLevel GetAppLogLevel() => _appLogLevel;

        public void SetAppLogLevel(AppLogLevel level)
        {
            _appLogLevel = level;
            Preferences.Set(LogLevelKey, (int)level);
        }
    }
}
