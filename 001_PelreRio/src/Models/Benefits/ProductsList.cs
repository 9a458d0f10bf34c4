/*
 * Groups discount products under one subcategory label that is set at construction; Products
 * starts null.
 */
using System.Collections.ObjectModel;

namespace PelreRio.Models.Benefits {
    public class ProductsList {

        public string SubCategory { get; set; }

        public ProductsList(string subCategory) {
            SubCategory = subCategory;
        }

        public ObservableCollection<DiscountProduct> Products { get; set; }
    }
}
