/*
 * Sends log events, exceptions, user ids and screen views to App Center Analytics and Crashes, and
 * to Firebase analytics and crashlytics services taken from Xamarin.Forms DependencyService.
 * Events are filtered by the app state's configured log level and tagged with the install id.
 * Exceptions are sent regardless of level, with any extra data attached as JSON.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PelreRio.Enums;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PelreRio.Services.Logger
{
    public class Logger : ILogger, ILoggerService
    {
        private readonly IAppState _appState;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IFirebaseCrashlyticsService _firebaseCrashlyticsService;

        /// <summary>
        /// All collaborators are fetched once here. GlobalInstance makes DependencyService hand
        /// back a shared instance rather than a new one.
        /// </summary>
        public Logger()
        {
            _appState = TypeLocator.Resolve<IAppState>();

            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>(DependencyFetchTarget.GlobalInstance);
            _firebaseCrashlyticsService = DependencyService.Get<IFirebaseCrashlyticsService>(DependencyFetchTarget.GlobalInstance);
        }

        public void SetUserId(string userId)
        {
            _firebaseAnalyticsService.SetUserId(userId);
            _firebaseCrashlyticsService.SetUserId(userId);
        }

        public void LogEvent(AppLogLevel level, string message)
        {
            // Enum values are compared, so a message passes only when its level ranks at or above
            // the configured minimum.
            if (_appState.GetAppLogLevel() <= level)
            {
                // Any exception from a sink is swallowed, so this overload never throws to the
                // caller. Sinks after the one that failed are skipped.
                try
                {
                    var properties = new Dictionary<string, string>
                    {
                        { "InstallId", _appState.GetInstallId().ToString() }
                    };
                    // Only App Center gets the level prefixed to the event name. Firebase
                    // analytics gets the bare message, and crashlytics gets the message without
                    // properties.
                    Analytics.TrackEvent($"{level}: {message}", properties);
                    _firebaseAnalyticsService.LogEvent(message, properties);
                    _firebaseCrashlyticsService.LogEvent(message);
                }
                catch(Exception)
                {
                }
            }
        }

        public void LogEvent(AppLogLevel level, string message, Dictionary<string, string> dict)
        {
            if (_appState.GetAppLogLevel() <= level)
            {
                // This writes into the caller's dictionary. Add throws if the dictionary already
                // holds "InstallId" or if dict is null. This overload has no try/catch and does
                // not notify crashlytics.
                dict.Add("InstallId", _appState.GetInstallId().ToString());
                Analytics.TrackEvent($"{level}: {message}", dict);
                _firebaseAnalyticsService.LogEvent(message, dict);
            }
        }

        public void LogException(Exception ex, object data = null, Dictionary<string, string> dict = null)
        {
            if (data != null)
            {
                // Json.NET serializes the data, which is attached as a text attachment named
                // "data".
                var errorAttachmentLogs = new[] { ErrorAttachmentLog.AttachmentWithText(JsonConvert.SerializeObject(data), "data") };
                Crashes.TrackError(ex, dict, errorAttachmentLogs);
            }
            else
            {
                Crashes.TrackError(ex, dict);
            }
            // Crashlytics gets only the exception, not the data or dictionary.
            _firebaseCrashlyticsService.LogException(ex);
        }

        public void TrackScreen(string screenName = "", string screenClass = "")
        {
            _firebaseAnalyticsService.TrackScreen(screenName, screenClass);
        }
    }
}
