// Stand-in for the Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes packages, which NuGet
// does not serve here. Only the members the app calls: events and errors are recorded in memory
// (static lists), never sent.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class TrackedEvent
    {
        public string Name { get; set; }
        public IDictionary<string, string> Properties { get; set; }
    }

    public static class Analytics
    {
        private static readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        /// <summary>
        /// App Center's Analytics class has no such member; here it returns a copy of the events
        /// recorded so far.
        /// </summary>
        public static IReadOnlyList<TrackedEvent> Events
        {
            get
            {
                lock (_events)
                {
                    return _events.ToArray();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (_events)
            {
                _events.Add(new TrackedEvent { Name = name, Properties = properties });
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }
        public string FileName { get; private set; }
        public string ContentType { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName, ContentType = "text/plain" };
        }
    }

    public class TrackedError
    {
        public Exception Exception { get; set; }
        public IDictionary<string, string> Properties { get; set; }
        public ErrorAttachmentLog[] Attachments { get; set; }
    }

    public static class Crashes
    {
        private static readonly List<TrackedError> _errors = new List<TrackedError>();

        /// <summary>
        /// App Center's Crashes class has no such member; here it returns a copy of the errors
        /// recorded so far.
        /// </summary>
        public static IReadOnlyList<TrackedError> Errors
        {
            get
            {
                lock (_errors)
                {
                    return _errors.ToArray();
                }
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (_errors)
            {
                _errors.Add(new TrackedError { Exception = exception, Properties = properties, Attachments = attachments });
            }
        }
    }
}
