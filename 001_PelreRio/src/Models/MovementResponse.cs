/*
 * One money movement as returned: the sender's and the receiver's name, email and phone, the
 * amount before and after commission (both decimal), the concept, date, reference code and an int
 * movement type id.
 */
using System;

namespace PelreRio.Models
{
    public class MovementResponse
    {
        public string UserFromName { get; set; }
        public string UserFromEmail { get; set; }
        public string UserFromMobilePhone { get; set; }
        public string UserToName { get; set; }
        public string UserToEmail { get; set; }
        public string UserToMobilePhone { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountAfterCommission { get; set; }
        public string Concept { get; set; }
        public DateTime Date { get; set; }
        public string ReferenceCode { get; set; }
        public int MovementTypeId { get; set; }
    }
}
