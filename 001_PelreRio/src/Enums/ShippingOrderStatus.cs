/*
 * Shipping order states, from Created at 0 to CanceledByUser at 3.
 */
namespace PelreRio.Enums
{
    public enum ShippingOrderStatus
    {
        Created,
        Confirmed,
        Delivered,
        CanceledByUser
    }
}
