/*
 * Percentage band with an Id, decimal bounds and a percentage. It has no JSON attributes, so its
 * keys match the property names.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace PelreRio.Models
{
    public class PercentageDto
    {
        public long Id { get; set; }
        public decimal MinimumAmount { get; set; }
        public decimal MaximumAmount { get; set; }
        public decimal Percentage { get; set; }
    }
}
