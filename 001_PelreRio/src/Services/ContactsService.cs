/*
 * Wraps the contacts API: it fetches one contact by a string parameter, lists all contacts, or
 * checks a single PelreRioContact. Each call goes through the inherited ExecuteRequest, and each
 * method returns only the result's Data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;

namespace PelreRio.Services
{
    public class ContactsService : PelreRioBaseService, IContactsService
    {
		/// <summary>
		/// Hands both dependencies to PelreRioBaseService; the class keeps no state of its own.
		/// </summary>
		public ContactsService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {
        }

        /// <summary>
        /// The string parameter is forwarded as-is, so its meaning is defined by
        /// IContactsApi.GetContactAsync.
        /// </summary>
        public async Task<Contact> GetContactAsync(string parameter)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<IContactsApi>().GetContactAsync(parameter))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<List<PelreRioContact>> GetAllContactsAsync()
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<IContactsApi>().GetAllContactsAsync())
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Sends a contact and returns the contact found in the response Data, not the object
        /// passed in.
        /// </summary>
        public async Task<PelreRioContact> CheckContactsAsync(PelreRioContact contact)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<IContactsApi>().CheckContactsAsync(contact))
                .ConfigureAwait(false);
            return result.Data;
        }
    }
}
