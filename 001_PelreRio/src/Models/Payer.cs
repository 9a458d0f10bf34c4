/*
 * Payer identity: a numeric user id, an id number string and an int card id.
 */
namespace PelreRio.Models
{
    public class Payer
    {
        public long UserId { get; set; }
        public string UserIdNumber { get; set; }
        public int CardId { get; set; }
    }
}
