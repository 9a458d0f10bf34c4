/*
 * Mirrors IOnBoardingApi call for call, but returns the payload types directly instead of
 * NewApiResponse wrappers. Types from PelreRio.Models are written fully qualified, while the
 * PelreRio.Models.OnBoarding types are imported. The multipart upload content comes from the
 * caller, just as in the API.
 */
using PelreRio.Models.OnBoarding;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IOnBoardingService
    {
        Task<bool> RegisterUserAsync(string email, PelreRio.Models.OnboardingRequest onboardingData);

        Task<PelreRio.Models.UserOnboardingData> GetUserOnboardingDataAsync(string userId);

        Task<bool> SendPhoneVerificationCodeAsync(PelreRio.Models.PhoneVerificationRequest phoneVerificationRequest);

        Task<bool> VerifyPhoneAsync(PelreRio.Models.PhoneVerificationRequest phoneVerificationRequest);

        Task<string> UploadFileAsync(string userId, MultipartFormDataContent content);

        Task<bool> UpdateUserHasCardAsync(PelreRio.Models.UserDto user, bool hasCard);

        Task<ValidateMetamapDto> ValidateAsync(PelreRio.Models.MetaMapObject metaMapObject);

        Task<Prices> GetPricesAsync(int businessModelId);

        Task<List<ComercialAdvisors>> GetComercialAdvisors();

        Task<bool> AssignComercialAdvisor(AssignComercialAdvisorDto advisor);
    }
}
