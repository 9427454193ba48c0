/*
 * One page of customer results; MoreAvailable tells whether a later page exists, and the list
 * starts empty.
 */
using System.Collections.Generic;

namespace TalraVan.BoostApi
{
    public class CustomerSearchResults
    {
        public List<DesktopCustomer> Customers { get; set; } = new List<DesktopCustomer>();
        public bool MoreAvailable { get; set; }
    }
}
