/*
 * Transfer result holding its date and its reference code.
 */
using Newtonsoft.Json;
using System;

namespace PelreRio.Models
{
    public class SendMoneyResponse
    {
        [JsonProperty("Date")]
        public DateTime Date { get; set; }

        [JsonProperty("ReferenceCode")]
        public string ReferenceCode { get; set; }
    }
}
