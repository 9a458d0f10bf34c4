using System;
using System.IO;
using System.Threading.Tasks;
using PelreRio.Enums;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace PelreRio.Helpers
{
    /// <summary>
    /// Saves the camera's pictures in the app's data folder.
    /// </summary>
    public class MediaHelper : IMediaHelper
    {
        public async Task<string> SaveCameraImageToFile(byte[] bytes, string fileName)
        {
            var filePath = Path.Combine(FileSystem.AppDataDirectory, $"{fileName}.jpg");
            await File.WriteAllBytesAsync(filePath, bytes);
            return filePath;
        }

        /// <summary>
        /// Pictures are taken with the in-app camera page; picking them from the gallery is not
        /// offered.
        /// </summary>
        public Task<MediaFile> LoadImageFromSourceAsync(ImageSource source, string fileName, CameraDevice defaultCamera, PhotoSize photoSize = PhotoSize.Full, int compressionQuality = 100)
        {
            throw new NotSupportedException();
        }
    }
}
