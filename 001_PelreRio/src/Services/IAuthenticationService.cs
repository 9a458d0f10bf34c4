/*
 * Account flows for sign-up, email confirmation and resend, login, password reset request and
 * reset, and password change. Sign-up, confirmation, login and reset each return a LoginResponse.
 * Sign-up's Apple sign-in flag defaults to false.
 */
using PelreRio.Models;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IAuthenticationService
    {
        Task<LoginResponse> SignUpAsync(SignUp signUp, bool isFromAppleSignIn = false);

        Task<LoginResponse> ConfirmEmailAsync(EmailConfirmation emailConfirmation);

        Task<bool> ResendEmailConfirmation(string email);

        Task<LoginResponse> LoginAsync(SignIn signIn);

        Task<RequestNewPasswordResponse> RequestPasswordResetAsync(string email);

        Task<LoginResponse> PasswordResetAsync(ResetUserPassword resetUserPassword);

        Task<bool> ChangePasswordAsync(string userId, PasswordChange passwordChange);
    }
}
