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
        /// Getter rewrites name in place, so reading it changes name for later readers; throws if
        /// name is null.
        /// </summary>
        public string PhotoSource {
            get {
                if (name == "Educación")
                    name = "educacion";
                if (name == "Gastronomía") {
                    name = name.Replace("í", "i");
                }
                if (name == "Deportes")
                    name = "Clubes";

                // For example "Comida Rapida" gives "comida_rapida_flyer.png".
                return name.ToLower().Replace(" ", "_") + "_flyer.png";
            }
        }
    }
}
