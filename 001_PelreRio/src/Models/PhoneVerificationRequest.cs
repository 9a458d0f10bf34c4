/*
 * Phone verification request holding the user, phone number, verification number and channel, all
 * strings.
 */
namespace PelreRio.Models
{

    public class PhoneVerificationRequest
    {
        public string UserId { get; set; }
        public string PhoneNumber { get; set; }
        public string VerificationNumber { get; set; }
        public string Channel { get; set; }
    }
}
