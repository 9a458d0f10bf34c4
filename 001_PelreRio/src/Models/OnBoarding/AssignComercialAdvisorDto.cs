/*
 * Lowercase property names serialize exactly as written, with no key mapping.
 */
namespace PelreRio.Models.OnBoarding
{
    public class AssignComercialAdvisorDto
    {
        public string userId { get; set; }

        public string commercialAdvisorId { get; set; }

        public string code { get; set; }
    }
}
