/*
 * Reads and writes four values through Xamarin.Essentials SecureStorage, each under its own fixed
 * key: the access token, PIN code, API key and Apple user id. Each getter returns whatever
 * SecureStorage.GetAsync yields for its key, and each setter overwrites the stored value. Cleanup
 * removes only the PIN code and Apple user id and leaves the access token and API key in place.
 * CleanApiKey removes the API key on its own.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelreRio.SecureRepository
{
    public class SecureStorageRepository : ISecureStorageRepository
    {
        /// <summary>
        /// These strings identify the stored entries, so renaming one leaves any value saved under
        /// the old name unreachable through this class.
        /// </summary>
        private const string ACCESS_TOKEN_KEY = "AccessToken";
        private const string PIN_CODE_KEY = "PinCode";
        private const string API_KEY = "ApiKey";
        private const string APPLE_USER_ID_KEY = "AppleUserIdKey";

        public async Task<string> GetAccessToken()
        {
            return await SecureStorage.GetAsync(ACCESS_TOKEN_KEY);
        }

        public async Task<string> GetPinCode()
        {
            return await SecureStorage.GetAsync(PIN_CODE_KEY);
        }

        public async Task SetAccessToken(string accessToken)
        {
            await SecureStorage.SetAsync(ACCESS_TOKEN_KEY, accessToken);
        }

        public async Task SetPinCode(string pinCode)
        {
            await SecureStorage.SetAsync(PIN_CODE_KEY, pinCode);
        }

        public async Task<string> GetApiKey()
        {
            return await SecureStorage.GetAsync(API_KEY);
        }

        public async Task SetApiKey(string apiKey)
        {
            await SecureStorage.SetAsync(API_KEY, apiKey);
        }

        public async Task<string> GetAppleUserId()
        {
            return await SecureStorage.GetAsync(APPLE_USER_ID_KEY);
        }

        public async Task SetAppleUserId(string appleUserId)
        {
            await SecureStorage.SetAsync(APPLE_USER_ID_KEY, appleUserId);
        }

        /// <summary>
        /// Removal here is synchronous, unlike the async getters and setters.
        /// </summary>
        public void Cleanup()
        {
            SecureStorage.Remove(PIN_CODE_KEY);
            SecureStorage.Remove(APPLE_USER_ID_KEY);
        }

        public void CleanApiKey()
        {
            SecureStorage.Remove(API_KEY);
        }
    }
}
