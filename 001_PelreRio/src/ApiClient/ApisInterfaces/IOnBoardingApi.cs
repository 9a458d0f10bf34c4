/*
 * Refit interface for the onboarding service: each attribute gives the HTTP verb and path, Refit
 * fills each {name} placeholder from the parameter with the same name, and every call returns a
 * NewApiResponse wrapper around its payload. Parameters marked Body are serialized into the
 * request body.
 */
using PelreRio.Models;
using PelreRio.Models.OnBoarding;
using Refit;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelreRio.ApiClient.ApisInterfaces
{
    public interface IOnBoardingApi
    {
        [Get("/onboarding/v1/user-onboarding-data?userId={userId}")]
        Task<NewApiResponse<UserOnboardingData>> GetUserOnboardingDataAsync(string userId);

        /// <summary>
        /// The email goes into the query string, while the onboarding data travels as the
        /// serialized body.
        /// </summary>
        [Post("/onboarding/v1/onboarding?email={email}")]
        Task<NewApiResponse<bool>> RegisterUserAsync(string email, [Body(BodySerializationMethod.Serialized)] OnboardingRequest onboardingData);

        [Post("/onboarding/v1/phone-verification")]
        Task<NewApiResponse<bool>> SendPhoneVerificationCodeAsync([Body(BodySerializationMethod.Serialized)] PhoneVerificationRequest phoneVerificationRequest);

        [Post("/onboarding/v1/verify-phone")]
        Task<NewApiResponse<bool>> VerifyPhoneAsync([Body(BodySerializationMethod.Serialized)] PhoneVerificationRequest phoneVerificationRequest);

        /// <summary>
        /// The caller builds the multipart content; userId only feeds the query string.
        /// </summary>
        [Post("/onboarding/v1/upload-file?userId={userId}")]
        Task<NewApiResponse<string>> UploadFileAsync(string userId, MultipartFormDataContent content);

        [Post("/onboarding/v1/api/MetaMap/validate-new")]
        Task<NewApiResponse<PelreRio.Models.OnBoarding.ValidateMetamapDto>> ValidateAsync(MetaMapObject metaMapObject);

        /// <summary>
        /// The parameter order differs from the route: user becomes the body and hasCard fills the
        /// query placeholder, which Refit matches by name.
        /// </summary>
        [Put("/onboarding/v1/update-user-has-card?hasCard={hasCard}")]
        Task<NewApiResponse<bool>> UpdateUserHasCardAsync([Body(BodySerializationMethod.Serialized)] UserDto user, bool hasCard);

        [Get("/onboarding/v1/dashboard/business-model/{businessModelId}/prices")]
        Task<NewApiResponse<Prices>> GetPricesAsync(int businessModelId);

        [Get("/onboarding/v1/dashboard/commercial-advisors")]
        Task<NewApiResponse<List<ComercialAdvisors>>> GetComercialAdvisors();

        [Post("/onboarding/v1/dashboard/assign-advisor")]
        Task<NewApiResponse<bool>> AssignComercialAdvisor([Body(BodySerializationMethod.Serialized)] AssignComercialAdvisorDto advisor);
    }
}
