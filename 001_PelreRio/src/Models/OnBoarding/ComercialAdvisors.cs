/*
 * Advisor entry with an id, two name parts and a code.
 */
namespace PelreRio.Models.OnBoarding
{
    public class ComercialAdvisors
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Puts the last name first: LastName "X" and Name "Y" give "X Y".
        /// </summary>
        public string NameDisplay { get => LastName + " " + Name; }
        
    }
}
