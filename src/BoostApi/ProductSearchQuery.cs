/*
 * Search text, product subtype and zero-based page number for one product search request.
 */
namespace TalraVan.BoostApi
{
    public class ProductSearchQuery
    {
        public string text { get; set; }
        public string productSubtype { get; set; }
        public int pageIndex { get; set; }
    }
}
