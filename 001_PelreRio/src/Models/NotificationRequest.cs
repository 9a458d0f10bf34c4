/*
 * Request pairing a target user id with a message text.
 */
namespace PelreRio.Models
{
    public class NotificationRequest
    {
        public string UserId { get; set; }
        public string Message { get; set; }
    }
}
