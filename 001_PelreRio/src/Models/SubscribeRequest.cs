/*
 * Registration token for a user, flagged as Android or not.
 */
namespace PelreRio.Models
{
    public class SubscribeRequest
    {
        public string UserId { get; set; }
        public string RegistrationToken { get; set; }
        public bool IsAndroid { get; set; }
    }
}
