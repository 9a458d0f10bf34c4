/*
 * Implements IFooLogger and ILoggerService with methods that accept their arguments and discard
 * them, so callers can log unconditionally. On non-Android platforms, LoggerFactory maps
 * ILoggerService to IFooLogger when app tracking transparency is not granted.
 */
using System.Collections.Generic;
using PelreRio.Enums;

namespace PelreRio.Services.Logger
{
    public class FooLogger : IFooLogger, ILoggerService
    {
        public void SetUserId(string userId)
        {
            // Do nothing
        }

        public void LogEvent(AppLogLevel level, string message)
        {
            // Do nothing
        }

        public void LogEvent(AppLogLevel level, string message, Dictionary<string, string> dict)
        {
            // Do nothing
        }

        /// <summary>
        /// Every argument is ignored, so even a null exception passes without error.
        /// </summary>
        public void LogException(System.Exception ex, object data = null, Dictionary<string, string> dict = null)
        {
            // Do nothing
        }

        public void TrackScreen(string screenName, string screenClass)
        {
            // Do nothing
        }
    }
}
