/*
 * Reads a Points value asynchronously and records a points amount together with a reason.
 */
using PelreRio.Models;
using Plugin.FacebookClient;
using Plugin.FacebookClient.Models;
using System.Threading.Tasks;

namespace PelreRio.Helpers
{
    public interface IPointsHelper
    {
        Task<Points> GetPoints();
        Task AddPointsInfo(int points, string reason);
    }
}
