/*
 * Refit interface with two parameterless GET calls under /security/v1, each returning a string
 * inside NewApiResponse.
 */
using PelreRio.Models;
using Refit;
using System.Threading.Tasks;

namespace PelreRio.ApiClient.ApisInterfaces
{
    public interface ISecurityApi
    {
        [Get("/security/v1/free-coffee")]
        Task<NewApiResponse<string>> GetFreeCoffeeAsync();

        [Get("/security/v1/free-beer")]
        Task<NewApiResponse<string>> GetFreeBeerAsync();
    }
}
