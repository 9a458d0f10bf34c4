/*
 * Plain holder identity fields with no JsonProperty attributes, so each one serializes under its
 * own property name.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PelreRio.Models.Card
{
    public class CardHolderDto
    {
        public string Gender { get; set; }

        public string IdType { get; set; }
        
        public string IdNumber { get; set; }
    }
}
