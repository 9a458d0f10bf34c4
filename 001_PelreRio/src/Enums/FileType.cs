/*
 * File kind with two members: Image at 0 and Video at 1.
 */
namespace PelreRio.Enums
{
    public enum FileType
    {
        Image,
        Video
    }
}
