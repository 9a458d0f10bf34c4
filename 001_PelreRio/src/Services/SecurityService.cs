/*
 * Calls ISecurityApi through the base class's ExecuteRequest and GetRestServiceFor helpers.
 * GetFreeCoffeeAsync decrypts the returned data and hands it to the caller. GetFreeBeerAsync
 * stores the returned data as the API key in secure storage without decrypting it.
 */
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Helpers;
using PelreRio.SecureRepository;
using Refit;

namespace PelreRio.Services
{
    public class SecurityService : PelreRioBaseService, ISecurityService
    {
        private readonly ISecureStorageRepository _secureStorageRepository;
        private readonly IEncryptionHelper _encryptionHelper;
        public SecurityService(
            IAppHttpClient httpClientSingleton,
            IApiExceptionManager apiExceptionManager,
            ISecureStorageRepository secureStorageRepository,
            IEncryptionHelper encryptionHelper)
            : base(httpClientSingleton, apiExceptionManager)
        {
            _secureStorageRepository = secureStorageRepository;
            _encryptionHelper = encryptionHelper;
        }

        public async Task<string> GetFreeCoffeeAsync()
        {
            // ConfigureAwait(false) lets the continuation run off the captured context, so the
            // code after it must not depend on the UI thread.
            var response = await ExecuteRequest(() => GetRestServiceFor<ISecurityApi>().GetFreeCoffeeAsync()).ConfigureAwait(continueOnCapturedContext: false);
            // response.Data goes straight to the encryption helper, and the decrypted result is
            // returned as is.
            return _encryptionHelper.DecryptSecureKey(response.Data);
        }

        public async Task GetFreeBeerAsync()
        {
            var response = await ExecuteRequest(() => GetRestServiceFor<ISecurityApi>().GetFreeBeerAsync()).ConfigureAwait(continueOnCapturedContext: false);
            // This overwrites any stored API key with the value as received, and nothing is
            // returned to the caller.
            await _secureStorageRepository.SetApiKey(response.Data);
        }
    }
}
