/*
 * Card identity made of a bin number and last four digits, both set once by the constructor.
 */
namespace PelreRio.Models
{
    public class CardDetails
    {
        public int Bin;
        public string LastFourDigits;

        public CardDetails(int b, string digits) 
        {
            Bin = b;
            LastFourDigits = digits;
        }
    }
}
