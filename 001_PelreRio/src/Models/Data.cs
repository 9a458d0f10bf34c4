/*
 * Image data from JSON: a silhouette flag read from is_silhouette, plus height, width and url.
 */
using Newtonsoft.Json;

namespace PelreRio.Models
{
    public class Data
    {
        [JsonProperty("is_silhouette")]
        public bool IsSilhouette { get; set; }

        public int Height { get; set; }

        public string Url { get; set; }

        public int Width { get; set; }
    }
}
