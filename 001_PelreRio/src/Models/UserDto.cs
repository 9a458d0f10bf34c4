/*
 * Wraps a single user id string.
 */
namespace PelreRio.Models
{
    public class UserDto
    {
        public string UserId { get; set; }
    }
}
