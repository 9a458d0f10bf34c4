namespace PelreRio.Models.Benefits {
    /// <summary>
    /// A place where a discount product can be used.
    /// </summary>
    public class ProductLocation {

        public string place { get; set; }
        public string address { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
    }
}
