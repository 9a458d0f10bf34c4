/*
 * Plain holder for an Apple sign-in account's email, names, token, real-user status and user id.
 */
namespace PelreRio.Models
{
    public class AppleAccount
    {
        public string Email { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string Token { get; set; }

        public string RealUserStatus { get; set; }

        public string UserId { get; set; }
    }
}
