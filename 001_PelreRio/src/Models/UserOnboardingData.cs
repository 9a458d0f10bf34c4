/*
 * User onboarding state: a status string, national id, gender, address, country, partner and model
 * ids, the linked partner and a virtual-card flag. It also holds two card ids, CardId and
 * NewCardId, both strings.
 */
namespace PelreRio.Models
{
    public class UserOnboardingData
    {
        public string OnboardingStatus { get; set; }
        public string CardId { get; set; }
        public string NationalIdentifier { get; set; }
        public string Gender { get; set; }
        public string Address { get; set; }
        public long BusinessPartnerId { get; set; }
        public long BusinessModelId { get; set; }
        public string NewCardId { get; set; }
        public string LinkedPartner { get; set; }
        public bool HasVirtualCard { get; set; }
        public string Country { get; set; }
    }
}
