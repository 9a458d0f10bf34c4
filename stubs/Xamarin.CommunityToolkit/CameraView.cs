// Stand-in for Xamarin.CommunityToolkit's CameraView. There is no camera: Shutter() raises MediaCaptured
// at once with a small PNG made in code (grey from the rear camera, light blue from the front one).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum CameraCaptureMode
    {
        Default,
        Photo,
        Video,
    }

    public enum CameraOptions
    {
        Default,
        Front,
        Rear,
        External,
    }

    public enum CameraFlashMode
    {
        Off,
        On,
        Auto,
        Torch,
    }

    /// <summary>
    /// Only ImageData is carried here; the toolkit's args also give the picture as an ImageSource
    /// in Image.
    /// </summary>
    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(byte[] imageData)
        {
            ImageData = imageData;
        }

        public byte[] ImageData { get; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CaptureModeProperty =
            BindableProperty.Create(nameof(CaptureMode), typeof(CameraCaptureMode), typeof(CameraView), CameraCaptureMode.Default);

        public static readonly BindableProperty CameraOptionsProperty =
            BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);

        public static readonly BindableProperty FlashModeProperty =
            BindableProperty.Create(nameof(FlashMode), typeof(CameraFlashMode), typeof(CameraView), CameraFlashMode.Off);

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;

        public CameraCaptureMode CaptureMode
        {
            get => (CameraCaptureMode)GetValue(CaptureModeProperty);
            set => SetValue(CaptureModeProperty, value);
        }

        public CameraOptions CameraOptions
        {
            get => (CameraOptions)GetValue(CameraOptionsProperty);
            set => SetValue(CameraOptionsProperty, value);
        }

        public CameraFlashMode FlashMode
        {
            get => (CameraFlashMode)GetValue(FlashModeProperty);
            set => SetValue(FlashModeProperty, value);
        }

        /// <summary>
        /// CaptureMode and FlashMode are ignored here, so Video mode still gives one still image at
        /// once, where the toolkit's Shutter starts or stops a recording in that mode.
        /// </summary>
        public void Shutter()
        {
            var image = CameraOptions == CameraOptions.Front
                ? CreatePng(32, 24, 0xAD, 0xD8, 0xE6)
                : CreatePng(32, 24, 0x80, 0x80, 0x80);
            MediaCaptured?.Invoke(this, new MediaCapturedEventArgs(image));
        }

        /// <summary>
        /// A width x height PNG of one colour (8-bit RGB, no filter).
        /// </summary>
        private static byte[] CreatePng(int width, int height, byte red, byte green, byte blue)
        {
            var rowLength = 1 + width * 3;
            var pixels = new byte[rowLength * height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var at = y * rowLength + 1 + x * 3;
                    pixels[at] = red;
                    pixels[at + 1] = green;
                    pixels[at + 2] = blue;
                }
            }

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
            {
                zlib.Write(pixels, 0, pixels.Length);
            }

            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
            png.Write(length, 0, 4);

            var typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            png.Write(typeAndData, 0, typeAndData.Length);

            var crc = 0xFFFFFFFFu;
            foreach (var b in typeAndData)
            {
                crc ^= b;
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            var crcBytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(crcBytes, ~crc);
            png.Write(crcBytes, 0, 4);
        }
    }
}
