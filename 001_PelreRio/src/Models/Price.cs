/*
 * Price of a shipping order: distance, fractional subtotal and taxes, a whole-number total, and a
 * currency.
 */
namespace PelreRio.Models
{
    public class Price
    {
        public long Distance { get; set; }

        public double Subtotal { get; set; }

        public double Taxes { get; set; }

        public long Total { get; set; }

        public string Currency { get; set; }
    }
}
