// Stand-in for the Xam.Plugin.Media package (Plugin.Media), which NuGet does not serve here. Only the
// members the app uses: the device reports a camera that can take photos.
using System;
using System.IO;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
    }

    /// <summary>
    /// A photo on disk; GetStream opens it (or uses the given stream source).
    /// </summary>
    public class MediaFile : IDisposable
    {
        private readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter = null)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return _streamGetter != null ? _streamGetter() : File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new MediaStandIn();
    }

    public class MediaStandIn : IMedia
    {
        public bool IsCameraAvailable { get; set; } = true;
        public bool IsTakePhotoSupported { get; set; } = true;
    }
}
