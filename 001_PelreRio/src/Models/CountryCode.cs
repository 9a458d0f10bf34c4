/*
 * Holds a country's prefix code, name and emoji as plain strings.
 */
using Xamarin.CommunityToolkit.ObjectModel;

namespace PelreRio.Models
{
    public class CountryCode
    {
        public string PrefixCode { get; set; }

        public string CountryName { get; set; }

        public string CountryEmoji { get; set; }
    }
}
