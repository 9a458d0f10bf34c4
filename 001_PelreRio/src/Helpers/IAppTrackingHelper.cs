/*
 * One asynchronous initialization call that reports its result as a boolean.
 */
using System.Threading.Tasks;

namespace PelreRio.Helpers
{
    public interface IAppTrackingHelper
    {
        Task<bool> InitializeRegistrations();
    }
}
