/*
 * Describes one discount product and builds display values from its own fields: a short discount
 * label cut from description, and whether the product has store locations.
 */
using System.Collections.Generic;

namespace PelreRio.Models.Benefits {
    public class DiscountProduct {

        public long id { get; set; }
        public string name { get; set; }
        public string legals { get; set; }
        public string details { get; set; }
        public string description { get; set; }
        public string currencySymbol { get; set; }
        public long cuponId { get; set; }
        public string thumbnailPicture { get; set; }
        public string mainPicture { get; set; }
        public string horizontalPicture { get; set; }
        public string companyLogo { get; set; }
        public string discount { get; set; }
        public string expirationDate { get; set; }
        /// <summary>
        /// Always recomputed from description; the empty setter drops any assigned value.
        /// </summary>
        public string DiscountRate {
            get { return GetDiscountRate(); }
            set { }
        }
        public List<ProductLocation> productLocations { get; set; }
        /// <summary>
        /// True whenever productLocations is non-null, even if the list is empty.
        /// </summary>
        public bool IsPhysical {
            get { return (productLocations is not null); }
            set { }
        }

        public string BackgroundImage => "outstanding_benefits_background.png";

        /// <summary>
        /// Takes the first '%' and the two characters before it, so "Hasta 20% off" gives "20%". If
        /// that range starts before the string, it falls back to one character, so "5% off" gives
        /// "5%". With no '%', both cuts fail and "PROMO" is returned. description must be non-null,
        /// because IndexOf runs outside the try.
        /// </summary>
        private string GetDiscountRate() {
            string discountValue = string.Empty;
            var index = description.IndexOf("%");

            try {
                discountValue = description.Substring(index - 2, 3);
            } catch {
                try {
                    discountValue = description.Substring(index - 1, 2);

                } catch {
                    discountValue = "PROMO";
                }
            }
            return discountValue;
        }
    }
}
