/*
 * Saves image bytes under a file name and returns a string, and loads a MediaFile from the camera
 * or the gallery; size and quality default to full size and 100.
 */
using PelreRio.Enums;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;

namespace PelreRio.Helpers
{
	public interface IMediaHelper
	{
		Task<string> SaveCameraImageToFile(byte[] bytes, string fileName);

        Task<MediaFile> LoadImageFromSourceAsync(ImageSource source, string fileName, CameraDevice defaultCamera, PhotoSize photoSize = PhotoSize.Full, int compressionQuality = 100);
    }
}
