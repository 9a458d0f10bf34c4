/*
 * Flat set of onboarding form values sent as one object: name and document data, a country with
 * two ISO codes, address and tax fields, activity fields, the IsPep and IsObligedSubject flags,
 * three image file paths, gender, phone, birth date and a MetamapId. The FilePath fields hold
 * paths, not image content.
 */
using System;

namespace PelreRio.Models
{
    public class OnboardingRequest
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public string NationalIdentifier { get; set; }
        public string DocumentType { get; set; }
        public string Country { get; set; }
        public string ISOCode { get; set; }
        public string ISOCode3 { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string Cuit { get; set; }
        public string ProfessionalActivity { get; set; }
        public string OperationObject { get; set; }
        public bool IsPep { get; set; }
        public bool IsObligedSubject { get; set; }
        public string SelfiePictureFilePath { get; set; }
        public string FrontIdentifierFilePath { get; set; }
        public string BackIdentifierFilePath { get; set; }
        public string Gender { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset BirthDate is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public bool RegisteredVatPayer { get; set; }
        public string MetamapId { get; set; }
    }
}
