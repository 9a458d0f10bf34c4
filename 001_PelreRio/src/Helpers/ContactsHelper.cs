/*
 * Reads the device contacts into PelreRioContact records sorted by first name. It also keeps a
 * JSON list of recent contacts in IAppSettings.RecentContacts, capped at five. Adding a contact
 * reads the stored list, puts the contact at the front and writes the list back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelreRio.Models;
using PelreRio.Settings;
using Xamarin.Essentials;

namespace PelreRio.Helpers
{
    /// <summary>
    /// The device's address book, and the contacts money was last sent to or asked from, newest
    /// first, kept in settings.
    /// </summary>
    public class ContactsHelper : IContactsHelper
    {
        private const int MaxRecentContacts = 5;

        private readonly IAppSettings _appSettings;

        public ContactsHelper(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public async Task<List<PelreRioContact>> GetLocalContactsAsync()
        {
            var contacts = await Contacts.GetAllAsync();
            // Only the first email and the first phone of each device contact are kept; a contact
            // with none gets null there.
            return contacts.Select(c => new PelreRioContact
            {
                Name = c.GivenName,
                LastName = c.FamilyName,
                Email = c.Emails?.FirstOrDefault()?.EmailAddress,
                PhoneNumber = c.Phones?.FirstOrDefault()?.PhoneNumber
            }).OrderBy(c => c.Name).ToList();
        }

        public List<PelreRioContact> GetRecentContacts()
        {
            return string.IsNullOrEmpty(_appSettings.RecentContacts)
                ? new List<PelreRioContact>()
                : JsonConvert.DeserializeObject<List<PelreRioContact>>(_appSettings.RecentContacts);
        }

        public void AddContactoTotRecentContacts(PelreRioContact contact)
        {
            var recentContacts = GetRecentContacts();
            // Contacts match by UserId, so adding one again moves it to the front instead of
            // duplicating it. For example, [A,B,C,D,E] plus C gives [C,A,B,D,E], while a new F
            // gives [F,A,B,C,D] and E is dropped.
            recentContacts.RemoveAll(c => c.UserId == contact.UserId);
            recentContacts.Insert(0, contact);
            _appSettings.RecentContacts = JsonConvert.SerializeObject(recentContacts.Take(MaxRecentContacts));
        }
    }
}
