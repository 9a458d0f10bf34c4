/*
 * Image origin with two members: Camera at 0 and Gallery at 1.
 */
namespace PelreRio.Enums
{
    public enum ImageSource
    {
        Camera,
        Gallery
    }
}
