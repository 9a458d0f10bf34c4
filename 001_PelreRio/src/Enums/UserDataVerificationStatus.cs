/*
 * Verification status with two members: Pending at 0 and Verified at 1.
 */
namespace PelreRio.Enums
{
    public enum UserDataVerificationStatus
    {
        Pending,
        Verified
    }
}
