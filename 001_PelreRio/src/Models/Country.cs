/*
 * Country name with its ISO code, both plain strings.
 */
namespace PelreRio.Models
{
    public class Country
    {
        public string Name { get; set; }
        public string ISOCode { get; set; }
    }
}
