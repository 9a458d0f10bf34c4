namespace PelreRio.Models.Benefits {
    /// <summary>
    /// The user registered with the assistance provider before a card load.
    /// </summary>
    public class AsistaUserHolderDto {

        public string userId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string nationalIdentifier { get; set; }
    }
}
