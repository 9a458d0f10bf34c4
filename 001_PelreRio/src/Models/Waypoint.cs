/*
 * A stop with a type, address, city, coordinates as doubles, phone, name, instructions and a long
 * Order.
 */
namespace PelreRio.Models
{
    public class Waypoint
    {
        public string Type { get; set; }
        public string AddressStreet { get; set; }
        public string AddressAdditional { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string Instructions { get; set; }
        public long Order { get; set; }

        /// <summary>
        /// Explicit empty constructor, so the properties keep their defaults until set.
        /// </summary>
        public Waypoint()
        {
        }
    }
}
