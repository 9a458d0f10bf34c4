/*
 * Three styles for the Apple sign-in button, numbered 0 to 2.
 */
namespace PelreRio.Enums
{
    public enum AppleSignInButtonStyle
    {
        Black,
        White,
        WhiteOutline
    }
}
