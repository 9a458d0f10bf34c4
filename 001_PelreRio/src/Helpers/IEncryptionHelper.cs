/*
 * Decrypts a cipher text with a key, and separately decrypts a single key string.
 */
namespace PelreRio.Helpers
{
	public interface IEncryptionHelper
	{
		string DecryptString(string key, string cipherText);

		string DecryptSecureKey(string key);
	}
}
