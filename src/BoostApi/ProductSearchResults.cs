/*
 * One page of product results and whether another page follows; the list starts empty.
 */
using System.Collections.Generic;

namespace TalraVan.BoostApi
{
    public class ProductSearchResults
    {
        public List<DesktopProduct> Products { get; set; } = new List<DesktopProduct>();
        public bool MoreAvailable { get; set; }
    }
}
