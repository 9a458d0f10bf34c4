/*
 * Transaction records a send to a PelreRioContact with a decimal amount, commission percent,
 * concept, date and reference code. UserTransaction is a shorter record typed by MovementType.
 */
using PelreRio.Enums;
using System;

namespace PelreRio.Models
{
    public class Transaction
    {
        public string From { get; set; }
        public PelreRioContact To { get; set; }
        public decimal Amount { get; set; }
        public string Concept { get; set; }
        public DateTime Date { get; set; }
        public string ReferenceCode { get; set; }
        public decimal CommissionPercent { get; set; }
    }
    public class UserTransaction
    {
        public MovementType MovementType { get; set; }
        public decimal Amount { get; set; }
        public DateTime Date { get; set; }
        public string UserToName { get; set;}
    }
}
