/*
 * Holds one issued coupon exactly as its fields arrive, and works out HasExpired from the
 * expirationDate text by comparing the parsed day with today's local date.
 */
using System;
using System.Globalization;

namespace PelreRio.Models.Benefits {
    public class Coupon {

        public int id { get; set; }
        public string productName { get; set; }
        public int cuponId { get; set; }
        public DateTime documentDate { get; set; }
        public string successCode { get; set; }
        public string successQr { get; set; }
        public string documentGuid { get; set; }
        public int documentStatus { get; set; }
        public string notificationCode { get; set; }
        public string success { get; set; }
        public string legals { get; set; }
        public string details { get; set; }
        public string thumbnailPicture { get; set; }
        public string mainPicture { get; set; }
        public string horizontalPicture { get; set; }
        public string companyLogo { get; set; }
        public string discount { get; set; }
        public string expirationDate { get; set; }
        public int status { get; set; }
        public int shoppinCartId { get; set; }
        public string providerLabel { get; set; }
        public object info { get; set; }
        public string name { get; set; }

        /// <summary>
        /// A null expirationDate counts as not expired. Otherwise the text must match dd/MM/yyyy
        /// exactly, or ParseExact throws. Because the comparison is strict, a coupon dated today is
        /// still valid until the next day.
        /// </summary>
        public bool HasExpired {
            get {
                if (this.expirationDate is null)
                    return false;
                return (DateTime.ParseExact(expirationDate, "dd/MM/yyyy", CultureInfo.InvariantCulture) < DateTime.Today);
            }
        }
    }

}
