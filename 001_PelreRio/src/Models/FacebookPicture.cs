/*
 * Wraps the Data object that holds a Facebook profile picture's details.
 */
namespace PelreRio.Models
{
    public class FacebookPicture
    {
        public Data Data { get; set; }
    }
}
