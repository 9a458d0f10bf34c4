/*
 * Shipping order to be sent out: reference id, user id, delivery time, notification mail, street,
 * extra address line, city, name, phone and free-text instructions, all held as strings.
 */
namespace PelreRio.Models
{
    public class ShippingOrderRequest 
    {
         public string ReferenceId { get; set; }

        public string DeliveryTime { get; set; }

        public string UserId { get; set; }

        public string NotificationMail { get; set; }

        public string AddressStreet { get; set; }

        public string AddressAdditional { get; set; }

        public string City { get; set; }

        public string Name { get; set; }

        public string Phone { get; set; }

        public string Instructions { get; set; }
    }
}
