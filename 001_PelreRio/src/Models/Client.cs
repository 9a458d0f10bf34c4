/*
 * Holds a client's document type, document number and gender, filled in by the constructor in that
 * order.
 */
namespace PelreRio.Models
{
    public class Client
    {
        public string DocumentType;
        public string DocumentNumber;
        public string Gender;

        public Client(string type, string dni, string gen) 
        {
            DocumentType = type;
            DocumentNumber = dni;
            Gender = gen;
        }
    }
}
