/*
 * Search text and zero-based page number for one customer search request.
 */
namespace TalraVan.BoostApi
{
    public class CustomerSearchQuery
    {
        public string searchValue { get; set; }
        public int pageIndex { get; set; }
    }
}
