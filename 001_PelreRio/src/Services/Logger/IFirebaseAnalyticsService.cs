/*
 * Contract for analytics: events with no parameter, one named string parameter or a dictionary of
 * them, plus screen views and the user identifier.
 */
using System.Collections.Generic;

namespace PelreRio.Services.Logger
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);

        void LogEvent(string eventId, string paramName, string value);

        void LogEvent(string eventId, IDictionary<string, string> parameters);

        void TrackScreen(string screenName, string screenClass);

        void SetUserId(string userId);
    }
}
