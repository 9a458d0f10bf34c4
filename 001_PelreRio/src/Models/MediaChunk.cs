/*
 * Media chunk keyed by FileHandle, in which Data and StartAt are both strings.
 */
namespace PelreRio.Models
{
    public class MediaChunk
    {
        public string FileHandle { get; set; }
        public string Data { get; set; }
        public string StartAt { get; set; }
    }
}
