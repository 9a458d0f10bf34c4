/*
 * Takes image bytes and an integer rotation, and returns image bytes.
 */
namespace PelreRio.Handlers
{
	public interface IImageHandler
	{
		byte[] FixOrientation(byte[] image, int rotation);
	}
}
