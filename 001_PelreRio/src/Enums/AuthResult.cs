/*
 * Four authentication outcomes, from Authenticated at 0 to Failed at 3.
 */
namespace PelreRio.Enums
{
    public enum AuthResult
    {
        Authenticated,
        Registration,
        PasswordReset,
        Failed
    }
}
