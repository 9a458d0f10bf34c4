// Device stand-in for Xamarin.Essentials: Contacts read the address book in StandIn.Contacts. (The app's own code does
// not call it today; it is here for the head's contacts helper.)
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ContactPhone
    {
        public ContactPhone()
        {
        }

        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }

        public override string ToString() => PhoneNumber;
    }

    public class ContactEmail
    {
        public ContactEmail()
        {
        }

        public ContactEmail(string emailAddress)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; set; }

        public override string ToString() => EmailAddress;
    }

    public class Contact
    {
        string _displayName;

        public Contact()
        {
        }

        public Contact(string id, string namePrefix, string givenName, string middleName, string familyName, string nameSuffix,
            IEnumerable<ContactPhone> phones, IEnumerable<ContactEmail> email, string displayName = null)
        {
            Id = id;
            NamePrefix = namePrefix;
            GivenName = givenName;
            MiddleName = middleName;
            FamilyName = familyName;
            NameSuffix = nameSuffix;
            Phones.AddRange(phones?.ToList() ?? new List<ContactPhone>());
            Emails.AddRange(email?.ToList() ?? new List<ContactEmail>());
            DisplayName = displayName;
        }

        public string Id { get; set; }

        public string DisplayName
        {
            get => !string.IsNullOrWhiteSpace(_displayName) ? _displayName : string.Join(" ", new[] { NamePrefix, GivenName, MiddleName, FamilyName, NameSuffix }.Where(s => !string.IsNullOrWhiteSpace(s)));
            private set => _displayName = value;
        }

        public string NamePrefix { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string FamilyName { get; set; }

        public string NameSuffix { get; set; }

        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();

        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();

        public override string ToString() => DisplayName;
    }

    public static class Contacts
    {
        public static Task<Contact> PickContactAsync() => Task.FromResult(StandIn.Contacts.FirstOrDefault());

        /// <summary>
        /// The token goes unused and no permission is asked; Essentials requests contacts
        /// permission before reading.
        /// </summary>
        public static Task<IEnumerable<Contact>> GetAllAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<Contact>>(StandIn.Contacts.ToList());
    }
}
