namespace PelreRio.Enums
{
    // Summary:
    //     Authorization state for the Apple ID credential.
    public enum AppleSignInCredentialState
    {
        Authorized,
        Revoked,
        NotFound,
        Unknown
    }
}
