/*
 * Contract for reading remote configuration, either the whole RemoteConfig model or just the
 * dollar-to-reales exchange rate as a double.
 */
using System.Threading.Tasks;
using PelreRio.Models.Firebase;

namespace PelreRio.Services.FireBase
{
    public interface IFirebaseRemoteConfigServices
    {
        Task<RemoteConfig> GetAsync();

        Task<double> GetDollarsRealesExchangeRateAsync();
    }
}
