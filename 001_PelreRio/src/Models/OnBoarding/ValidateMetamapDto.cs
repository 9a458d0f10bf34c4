/*
 * Pairs a MetamapId with its list of MetaMapResult entries.
 */
using System.Collections.Generic;

namespace PelreRio.Models.OnBoarding
{
    public class ValidateMetamapDto
    {
        public string MetamapId { get; set; }

        public List<MetaMapResult> Results { get; set; }
    }
}
