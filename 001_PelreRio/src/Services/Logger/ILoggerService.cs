/*
 * Contract for the app's logger: events tagged with an AppLogLevel, optionally with string
 * key-value data, exceptions with optional extra data, screen tracking and the user identifier.
 */
using PelreRio.Enums;
using System;
using System.Collections.Generic;

namespace PelreRio.Services.Logger
{
    public interface ILoggerService
    {
        void SetUserId(string userId);

        void LogEvent(AppLogLevel level, string message);

        void LogEvent(AppLogLevel level, string message, Dictionary<string, string> dict);

        /// <summary>
        /// Both data and dict default to null, so a caller may pass only the exception.
        /// </summary>
        void LogException(Exception ex, object data = null, Dictionary<string, string> dict = null);

        void TrackScreen(string screenName, string screenClass);
    }
}
