/*
 * Holds a Client and a CardDetails pair in public fields.
 */
using PelreRio.Models.Card.Prisma;

namespace PelreRio.Models
{
    public class PrismaData
    {
        public Client client;
        public CardDetails cardDetails;
        /// <summary>
        /// Assigns both arguments as given, with no null checks.
        /// </summary>
        public PrismaData(Client c, CardDetails tarj)
        {
            client = c;
            cardDetails = tarj;
        }
    }
}
