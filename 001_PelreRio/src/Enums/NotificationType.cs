/*
 * Four notification kinds, numbered 0 to 3 by default.
 */
namespace PelreRio.Enums
{
    public enum NotificationType
    {
        MoneyReceived,
        ShippingConfirmation,
        RateChange,
        CurrencyRequestPending
    }
}
