/*
 * Contract for crash reporting: setting the user identifier, logging plain messages and recording
 * caught exceptions.
 */
using System;

namespace PelreRio.Services.Logger
{
    public interface IFirebaseCrashlyticsService
    {
        void SetUserId(string userId);

        void LogEvent(string message);

        void LogException(Exception ex);
    }
}
