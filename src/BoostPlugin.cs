/*
 * Implements the host's plug-in interface. Configure opens the settings dialog, and PerformAction
 * routes worksheet exports and data lookups through Interface, returning the picked customer or
 * products as XML or otherwise an empty string.
 */
using bpmPlugin;
using TalraVan.BoostApi;

namespace TalraVan
{
    public class BoostPlugin : bpmPlugin.IPlugIn
    {
        public string FullName
        {
            get { return "AltaVik API"; }
        }

        public string DisplayName
        {
            get { return "AltaVik API"; }
        }

        public void Configure(string xml)
        {
            // DPI awareness is set on the thread before any form is created, so the dialogs scale
            // correctly.
            DpiHelper.Initialize();
            using (Configure configure = new Configure())
                configure.ShowDialog();
        }

        public string GetName(string action)
        {
            return FullName;
        }

        public string PerformAction(IPlugIn.PlugInAction action, string xml)
        {
            DpiHelper.Initialize();
            Interface boostInterface = new Interface();

            if (action == IPlugIn.PlugInAction.ExportWorksheet)
            {
                boostInterface.ExportWorksheet(xml);
            }

            if (action == IPlugIn.PlugInAction.GetData)
            {
                // Any request XML containing "CUSTOMER" opens the customer search; every other
                // GetData request is treated as a product lookup.
                if (xml.Contains("CUSTOMER"))
                {
                    DesktopCustomer customer = boostInterface.GetCustomer();
                    if (customer != null)
                        return customer.ToXML();
                }
                else
                {
                    DesktopProductCollection products = boostInterface.GetProducts(xml);
                    if (products != null)
                        return products.ToXML();
                }
            }

            // Reached after an export, after a cancelled search dialog, or for any other action.
            return "";
        }

        public bool SupportsAction(IPlugIn.PlugInAction action)
        {
            // Every action is reported as supported; actions not handled above return an empty
            // string.
            return true;
        }
    }
}
