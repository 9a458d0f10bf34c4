using System;
using System.Collections.Generic;

namespace PelreRio.Models.Benefits {
    /// <summary>
    /// Benefit category; property names match the JSON fields directly, with no attributes.
    /// </summary>
    public class Category {

        public int id { get; set; }
        public string parentId { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public int productsCount { get; set; }
        public string imageUrl { get; set; }
        public string description { get; set; }
        public List<Category> subCategories { get; set; }
        public List<DiscountProduct> topProducts { get; set; }
        /// <summary>
        /// The category's flyer image, named after a copy of name (name itself stays as it is);
        /// throws if name is null.
        /// </summary>
        public string PhotoSource {
            get {
                var photoName = name;
                if (photoName == "Educación")
                    photoName = "educacion";
                if (photoName == "Gastronomía") {
                    photoName = photoName.Replace("í", "i");
                }
                if (photoName == "Deportes")
                    photoName = "Clubes";

                // For example "Comida Rapida" gives "comida_rapida_flyer.png".
                return photoName.ToLower().Replace(" ", "_") + "_flyer.png";
            }
        }
    }
}
