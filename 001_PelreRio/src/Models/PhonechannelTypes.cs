/*
 * The members are lowercase, so their ToString text is lowercase too.
 */
namespace PelreRio.Models
{
    public enum PhonechannelTypes
    {
        sms,
        whatsapp
    }
}
