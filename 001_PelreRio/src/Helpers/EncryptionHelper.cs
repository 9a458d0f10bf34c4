using System;

namespace PelreRio.Helpers
{
    /// <summary>
    /// Stand-in: the app hides its API key and this would decode it. No working decoder is
    /// written here, so both calls throw; the local API stand-in needs no key.
    /// </summary>
    public class EncryptionHelper : IEncryptionHelper
    {
        public string DecryptString(string key, string cipherText) => throw new NotSupportedException();

        public string DecryptSecureKey(string key) => throw new NotSupportedException();
    }
}
