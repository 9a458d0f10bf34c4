/*
 * The free-coffee call returns a string, while the free-beer call returns a plain Task.
 */
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface ISecurityService
    {
        Task<string> GetFreeCoffeeAsync();

        Task GetFreeBeerAsync();
    }
}
