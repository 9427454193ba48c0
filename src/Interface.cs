/*
 * Drives the user-facing steps. Modal search dialogs return a picked customer or product, and
 * worksheet export uploads the files named in plan-path elements before posting the rewritten XML.
 * The export runs asynchronously but is blocked on from the synchronous entry point, so the host
 * gets its answer only when uploads and the send have finished.
 */
using TalraVan.BoostApi;
using TalraVan.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace TalraVan
{
    internal class Interface
    {
        public DesktopCustomer GetCustomer()
        {
            using (CustomerSearch searchForm = new CustomerSearch())
            {
                if (searchForm.ShowDialog() == DialogResult.OK)
                {
                    // Returns whatever the dialog exposes as its selection once it closes with OK;
                    // any other result gives null.
                    return searchForm.SelectedCustomer;
                }
                else
                {
                    return null;
                }
            }
        }

        public DesktopProductCollection GetProducts(string criteriaXml)
        {
            using (ProductSearch searchForm = new ProductSearch())
            {
                if (searchForm.ShowDialog() == DialogResult.OK)
                {
                    DesktopProductCollection pc = new DesktopProductCollection();
                    pc.Products = new List<DesktopProduct>();
                    // OK without a selection still returns an empty collection rather than null,
                    // so the host gets an empty Products element.
                    if (searchForm.SelectedProduct != null)
                        pc.Products.Add(searchForm.SelectedProduct);
                    return pc;
                }
                else
                {
                    return null;
                }
            }
        }

        internal bool ExportWorksheet(string xml)
        {
            try
            {
                // Task.Run runs the async work on the thread pool while this thread blocks, so the
                // awaits never need to resume on the calling UI thread; GetResult rethrows the
                // original exception for the catch below.
                Task.Run(() => ExportWorksheetAsync(xml)).GetAwaiter().GetResult();
                // Success is shown only after every upload and the worksheet send have completed.
                MessageBox.Show("Success", "Export worksheet", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message, "Error from plug-in", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private async Task ExportWorksheetAsync(string xml)
        {
            // Handle Attachments
            XDocument doc = XDocument.Parse(xml);

            List<XElement> attachments = new List<XElement>();

            string[] pathElementNames = new[] { "CutPlanPath", "SeamPlanPath", "RoomPlanPath" };

            // Matches elements by local name at any depth. ToList takes a snapshot first, because
            // the loop removes nodes from the tree while iterating.
            var attachmentPaths = doc.Descendants()
                .Where(e => pathElementNames.Contains(e.Name.LocalName))
                .ToList();

            foreach (var element in attachmentPaths)
            {
                var filePath = element.Value;
                // Blank paths or files that no longer exist are dropped from the XML without an
                // upload.
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    element.Remove(); // remove the XML node
                    continue;
                }

                // The element name minus "Path" gives the type, e.g. "CutPlanPath" becomes
                // "CutPlan".
                string attachmentType = element.Name.LocalName.Replace("Path", "");

                // A failed upload throws and stops the export, so its error is shown and the
                // worksheet is not sent without that attachment.
                var uploadResult = await BoostApiService.UploadAttachment(filePath);

                attachments.Add(new XElement("Attachment",
                    new XAttribute("Type", attachmentType),
                    new XAttribute("FileName", Path.GetFileName(filePath)),
                    new XAttribute("Id", uploadResult.Id)));

                // Every uploaded path element is removed, so the server never receives local file
                // paths.
                element.Remove(); // remove the path node from the doc
            }

            // No Attachments element is added when nothing was uploaded.
            if (attachments.Count > 0)
            {
                // attach <Attachments> element at the end
                var root = doc.Root;
                if (root != null)
                {
                    root.Add(new XElement("Attachments", attachments));
                }
            }

            // The rewritten document is posted as application/xml; any failure here reaches the
            // error message box in ExportWorksheet.
            await BoostApiService.SendWorksheet(doc.ToString());
        }
    }
}
