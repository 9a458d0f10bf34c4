/*
 * Reports availability, gets the credential state for a user id, and signs in, returning an
 * AppleAccount.
 */
using PelreRio.Enums;
using PelreRio.Models;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }

        Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);

        Task<AppleAccount> SignInAsync();
    }
}
