/*
 * Async getter and setter pairs for the access token, the PIN code, the API key and the Apple user
 * id, plus the synchronous Cleanup and CleanApiKey calls.
 */
using System.Threading.Tasks;

namespace PelreRio.SecureRepository
{
    public interface ISecureStorageRepository
    {
        Task<string> GetAccessToken();

        Task SetAccessToken(string accessToken);

        Task<string> GetPinCode();

        Task SetPinCode(string pinCode);

        Task<string> GetApiKey();

        Task SetApiKey(string apiKey);

        Task<string> GetAppleUserId();

        Task SetAppleUserId(string appleUserId);

        void Cleanup();

        void CleanApiKey();
    }
}
