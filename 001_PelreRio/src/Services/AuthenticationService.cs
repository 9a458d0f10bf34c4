/*
 * Exposes sign-up, email confirmation, login and password operations by forwarding each call to
 * the IAuthenticationApi client obtained from the base service and returning the Data of the
 * wrapped response. Every method hands its API call to ExecuteRequest as a lambda, so the call is
 * made only when ExecuteRequest invokes that delegate. Only login keeps state, copying the
 * signed-in user's details into the app settings.
 */
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;
using PelreRio.Settings;

namespace PelreRio.Services
{
    public class AuthenticationService : PelreRioBaseService, IAuthenticationService
    {
        /// <summary>
        /// Both dependencies go straight to the base class; this type adds no fields of its own.
        /// </summary>
        public AuthenticationService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {

        }

        /// <summary>
        /// isFromAppleSignIn defaults to false and is forwarded unchanged to the API alongside the
        /// sign-up model.
        /// </summary>
        public async Task<LoginResponse> SignUpAsync(SignUp signUp, bool isFromAppleSignIn = false)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().SignUpAsync(signUp, isFromAppleSignIn); }).ConfigureAwait(false);
            return data.Data;
        }

        public async Task<LoginResponse> ConfirmEmailAsync(EmailConfirmation emailConfirmation)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().ConfirmEmailAsync(emailConfirmation); }).ConfigureAwait(false);
            return data.Data;
        }

        /// <summary>
        /// The bool result is whatever Data the response carries, not a check made here.
        /// </summary>
        public async Task<bool> ResendEmailConfirmation(string email)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().ResendEmailConfirmation(email); }).ConfigureAwait(false);
            return data.Data;
        }

        public async Task<LoginResponse> LoginAsync(SignIn signIn)
        {
            // ConfigureAwait(false) means the settings writes below may run on a thread-pool
            // thread rather than on the caller's context.
            NewApiResponse<LoginResponse> data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().LoginAsync(signIn); }).ConfigureAwait(false);
            // Settings are written only after the request returns; a null Data or User throws
            // before any setting changes.
            IAppSettings appSettings = TypeLocator.Resolve<IAppSettings>();
            appSettings.UserId = data.Data.User.Id;
            // The display name joins first and last name with one space, so a Name of "A" and a
            // LastName of "B" give "A B".
            appSettings.UserName = data.Data.User.Name + " " + data.Data.User.LastName;
            appSettings.UserEmail = data.Data.User.Email;
            appSettings.UserPhoneNumber = data.Data.User.PhoneNumber;
            appSettings.ProfilePicture = data.Data.User.ProfilePicture;

            return data.Data;
        }

        public async Task<RequestNewPasswordResponse> RequestPasswordResetAsync(string email)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().RequestPasswordResetAsync(email); }).ConfigureAwait(false);
            return data.Data;
        }

        /// <summary>
        /// The user id goes separately from the PasswordChange model, so the caller must supply
        /// both.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(string userId, PasswordChange passwordChange)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().ChangePasswordAsync(userId, passwordChange); }).ConfigureAwait(false);
            return data.Data;
        }

        /// <summary>
        /// This returns a LoginResponse like LoginAsync, but it stores nothing in the settings.
        /// </summary>
        public async Task<LoginResponse> PasswordResetAsync(ResetUserPassword resetUserPassword)
        {
            var data = await ExecuteRequest(() => { return GetRestServiceFor<IAuthenticationApi>().PasswordResetAsync(resetUserPassword); }).ConfigureAwait(false);
            return data.Data;
        }
    }
}
