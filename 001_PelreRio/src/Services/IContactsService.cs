/*
 * Finds one Contact from a string parameter, lists all PelreRioContact entries, and checks a given
 * contact, returning a PelreRioContact.
 */
using PelreRio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface IContactsService
    {
        Task<Contact> GetContactAsync(string parameter);

        Task<List<PelreRioContact>> GetAllContactsAsync();

        Task<PelreRioContact> CheckContactsAsync(PelreRioContact contacts);
    }
}
