/*
 * Fetches the news asynchronously as a list of PelreRioNews items and takes no parameters.
 */
using PelreRio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface INewsService
    {
        Task<System.Collections.Generic.List<PelreRio.Models.PelreRioNews>> GetNewsAsync();
    }
}
