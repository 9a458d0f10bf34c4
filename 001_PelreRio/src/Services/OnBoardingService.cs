/*
 * Wraps the onboarding API. It reads a user's onboarding data, registers a user, sends and
 * verifies phone codes, uploads files and marks whether a user has a card. It also validates a
 * MetaMap object, reads prices for a business model, and lists or assigns commercial advisors.
 * Each method forwards its arguments to the matching IOnBoardingApi call inside the inherited
 * ExecuteRequest and returns the result's Data. The class holds no state, so any ordering between
 * steps is left to the callers.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;
using PelreRio.Models.OnBoarding;

namespace PelreRio.Services
{
	public class OnBoardingService : PelreRioBaseService, IOnBoardingService
	{
		/// <summary>
		/// Both dependencies go straight to PelreRioBaseService; nothing is stored here.
		/// </summary>
		public OnBoardingService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
		{
		}

        public async Task<UserOnboardingData> GetUserOnboardingDataAsync(string userId)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().GetUserOnboardingDataAsync(userId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The email travels as a separate argument next to the OnboardingRequest body.
        /// </summary>
        public async Task<bool> RegisterUserAsync(string email, OnboardingRequest onboardingData)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().RegisterUserAsync(email, onboardingData))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Sending the code and verifying it take the same PhoneVerificationRequest type; only the
        /// ICardApi-style target method differs.
        /// </summary>
        public async Task<bool> SendPhoneVerificationCodeAsync(PhoneVerificationRequest phoneVerificationRequest)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().SendPhoneVerificationCodeAsync(phoneVerificationRequest))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<bool> VerifyPhoneAsync(PhoneVerificationRequest phoneVerificationRequest)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().VerifyPhoneAsync(phoneVerificationRequest))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The caller builds the MultipartFormDataContent. This method neither disposes nor alters
        /// it, so the caller stays responsible for its lifetime.
        /// </summary>
        public async Task<string> UploadFileAsync(string userId, MultipartFormDataContent content)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().UploadFileAsync(userId, content))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// The user object and the hasCard flag are forwarded separately, so this method does not
        /// modify the UserDto itself.
        /// </summary>
        public async Task<bool> UpdateUserHasCardAsync(UserDto user, bool hasCard)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().UpdateUserHasCardAsync(user, hasCard))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<ValidateMetamapDto> ValidateAsync(MetaMapObject metaMapObject)
        {
            var result = await ExecuteRequest(
                    () => GetRestServiceFor<IOnBoardingApi>().ValidateAsync(metaMapObject))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// businessModelId is passed through without any range check here.
        /// </summary>
        public async Task<Prices> GetPricesAsync(int businessModelId)
		{
			var result = await ExecuteRequest(
					() => GetRestServiceFor<IOnBoardingApi>().GetPricesAsync(businessModelId))
				.ConfigureAwait(false);
			return result.Data;
		}

		public async Task<List<ComercialAdvisors>> GetComercialAdvisors()
		{

			var result = await ExecuteRequest(
					() => GetRestServiceFor<IOnBoardingApi>().GetComercialAdvisors())
				.ConfigureAwait(false);
			return result.Data;

		}

		/// <summary>
		/// The bool Data is returned unchanged; no advisor list is refreshed afterwards.
		/// </summary>
		public async Task<bool> AssignComercialAdvisor(AssignComercialAdvisorDto advisor)
		{
			var result = await ExecuteRequest(
					() => GetRestServiceFor<IOnBoardingApi>().AssignComercialAdvisor(advisor))
				.ConfigureAwait(false);
			return result.Data;
		}
	}
}
