/*
 * Shipping order as reported back: shipping and reference ids, status, cancel code and reason, and
 * notification mail. It also holds delivery, update, creation and expiry times kept as strings, a
 * share-location url, volume, weight, test and proof-of-delivery flags, a list of Waypoint entries
 * and the Price.
 */
using System.Collections.Generic;

namespace PelreRio.Models
{
    public class ShippingOrderResponse
    {
        public string ShippingId { get; set; }

        public string Status { get; set; }

        public string CancelCode { get; set; }

        public string CancelReason { get; set; }

        public string ReferenceId { get; set; }

        public string NotificationMail { get; set; }

        public string DeliveryTime { get; set; }

        public string LastUpdated { get; set; }

        public string CreatedAt { get; set; }

        public string ExpiresAt { get; set; }

        public string ShareLocationUrl { get; set; }

        public double Volume { get; set; }

        public double Weight { get; set; }

        public bool IsTest { get; set; }

        public bool ProofOfDelivery { get; set; }

        public List<Waypoint> Waypoints { get; set; }

        public Price Price { get; set; }
    }
}
