/*
 * Loads local contacts asynchronously, while reading and adding recent contacts is synchronous;
 * all of them are PelreRioContact values.
 */
using PelreRio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Helpers
{
    public interface IContactsHelper
    {
        Task<List<PelreRioContact>> GetLocalContactsAsync();

        List<PelreRioContact> GetRecentContacts();

        void AddContactoTotRecentContacts(PelreRioContact contact);
    }
}
