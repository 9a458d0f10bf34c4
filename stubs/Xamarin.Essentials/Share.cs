// Device stand-in for Xamarin.Essentials: Share, Launcher, Browser and Clipboard do nothing on a device but record what
// they got (StandIn.LastShare, LastLaunched, LastBrowsed, ClipboardText, and a line in StandIn.Log).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Sharing, launching, browsing and the clipboard only record what they get in StandIn and its
    /// log, and nothing leaves the process.
    /// </summary>
    public class FileBase
    {
        internal FileBase(string fullPath)
        {
            if (fullPath == null)
                throw new ArgumentNullException(nameof(fullPath));
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentException("The file path cannot be an empty string.", nameof(fullPath));
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public FileBase(FileBase file)
        {
            FullPath = file.FullPath;
            ContentType = file.ContentType;
            FileName = file.FileName;
        }

        internal FileBase(string fullPath, string contentType)
            : this(fullPath)
        {
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath)
            : base(fullPath)
        {
        }

        public ShareFile(string fullPath, string contentType)
            : base(fullPath, contentType)
        {
        }

        public ShareFile(FileBase file)
            : base(file)
        {
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public ShareTextRequest()
        {
        }

        public ShareTextRequest(string text)
        {
            Text = text;
        }

        public ShareTextRequest(string text, string title)
            : this(text)
        {
            Title = title;
        }

        public string Subject { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFileRequest()
        {
        }

        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public ShareFileRequest(string title, FileBase file)
        {
            Title = title;
            File = new ShareFile(file);
        }

        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        public ShareFileRequest(FileBase file)
        {
            File = new ShareFile(file);
        }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));

        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));

        /// <summary>
        /// This stub refuses only null, whereas the package also throws when both Text and Uri are
        /// empty.
        /// </summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            StandIn.LastShare = request;
            StandIn.Record($"share: text \"{request.Title}\": {request.Text}{(request.Uri == null ? "" : " " + request.Uri)}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentNullException(nameof(request), "A file is required.");
            StandIn.LastShare = request;
            StandIn.Record($"share: file \"{request.Title}\": {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// This is always true here, whatever the URI, whereas the package asks the operating
        /// system.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);

        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            if (StandIn.NoAppFor.Contains(uri.Scheme))
                throw new InvalidOperationException("No activity found to handle " + uri.OriginalString);
            StandIn.LastLaunched = uri.OriginalString;
            StandIn.Record("launcher: " + uri.OriginalString);
            return Task.CompletedTask;
        }

        /// <summary>
        /// For a scheme in StandIn.NoAppFor this throws, as OpenAsync does, whereas the package
        /// returns false when no app can open the URI.
        /// </summary>
        public static async Task<bool> TryOpenAsync(string uri)
        {
            await OpenAsync(uri);
            return true;
        }

        public static async Task<bool> TryOpenAsync(Uri uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);

        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            StandIn.LastBrowsed = uri.OriginalString;
            StandIn.Record($"browser ({launchMode}): {uri.OriginalString}");
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// In this stub the event is raised only by SetTextAsync, never by a change made outside
        /// the app.
        /// </summary>
        public static event EventHandler<EventArgs> ClipboardContentChanged;

        public static bool HasText => !string.IsNullOrEmpty(StandIn.ClipboardText);

        public static Task SetTextAsync(string text)
        {
            StandIn.ClipboardText = text ?? string.Empty;
            StandIn.Record("clipboard: " + StandIn.ClipboardText);
            ClipboardContentChanged?.Invoke(null, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(StandIn.ClipboardText);
    }
}
