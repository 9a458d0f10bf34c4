/*
 * Name binds to the JSON key "Profesion".
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;


namespace PelreRio.Models
{
    public class Profession
    {
        [JsonProperty("Profesion")]
        public string Name { get; set; }
    }
}
