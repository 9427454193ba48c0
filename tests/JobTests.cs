/*
 * Drives BoostPlugin through the IPlugIn interface for each host action: identity, Configure,
 * customer and product GetData, and ExportWorksheet. Each test checks both the dialog's controls
 * and the string the action gives back. The dialogs update only after asynchronous service calls,
 * so each step that triggers a call is followed by a Ui.WaitFor on a visible result rather than an
 * immediate check. The StandIn fixture is shared by every test in the StandIn collection.
 */
using bpmPlugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using TalraVan.UI;
using Xunit;

namespace TalraVan.Tests
{
    /// <summary>
    /// Each job as the host runs it, through BoostPlugin, against the API stand-in.
    /// </summary>
    [Collection("StandIn")]
    public class JobTests
    {
        private readonly StandIn standIn;
        private readonly IPlugIn plugin = new BoostPlugin();

        public JobTests(StandIn standIn)
        {
            this.standIn = standIn;
            // xUnit builds a new instance for each test, so every test starts from the valid API
            // ID even after another test changed it.
            standIn.UseSettings(StandIn.ApiId);
        }

        /// <summary>
        /// The click only starts the asynchronous search, so callers must wait for the list to
        /// change.
        /// </summary>
        private static void Search(Form form, string text)
        {
            Ui.Do(form, () =>
            {
                Ui.Find<TextBox>(form, "txtSearch").Text = text;
                Ui.Find<Button>(form, "cmdSearch").PerformClick();
            });
        }

        [Fact]
        public void Identity_is_found_by_reflection_as_the_host_loads_it()
        {
            // Loads by file path, as the host does, instead of using the referenced type.
            var assembly = Assembly.LoadFrom(typeof(BoostPlugin).Assembly.Location);
            var type = assembly.GetTypes().Single(t => typeof(IPlugIn).IsAssignableFrom(t));
            var loaded = (IPlugIn)Activator.CreateInstance(type);

            Assert.Equal("AltaVik API", loaded.DisplayName);
            Assert.Equal("AltaVik API", loaded.GetName("GetData"));
            Assert.True(loaded.SupportsAction(IPlugIn.PlugInAction.ExportWorksheet));
        }

        [Fact]
        public void Configure_saves_and_verifies_the_credentials_or_shows_the_refusal()
        {
            standIn.UseSettings("", "");
            // Configure returns void, so the lambda returns an empty string in its place.
            Ui.Run<Configure>(() => { plugin.Configure("<Configure />"); return ""; }, form =>
            {
                var status = Ui.Find<Label>(form, "lblStatus");
                var error = Ui.Find<Label>(form, "lblError");
                Ui.Do(form, () =>
                {
                    Ui.Find<TextBox>(form, "txtApiID").Text = StandIn.ApiId;
                    Ui.Find<TextBox>(form, "txtUserID").Text = StandIn.UserId;
                    Ui.Find<Button>(form, "cmdSave").PerformClick();
                });
                // The status label gains the account name only once the verify reply arrives.
                Ui.WaitFor(() => Ui.On(form, () => status.Text.Contains("Harbour Floors Ltd")));
                // The settings file holds three lines: API ID, user ID, then the endpoint, which
                // the save left unchanged.
                Assert.Equal(new[] { StandIn.ApiId, StandIn.UserId, standIn.Endpoint }, File.ReadAllLines(standIn.SettingsPath));

                Ui.Do(form, () =>
                {
                    Ui.Find<TextBox>(form, "txtApiID").Text = "wrong";
                    Ui.Find<Button>(form, "cmdSave").PerformClick();
                });
                Ui.WaitFor(() => Ui.On(form, () => error.Visible));
                // The error shown is expected to equal the text the StandIn server sends with its
                // 401.
                Assert.Equal("The User ID or API ID is not valid.", Ui.On(form, () => error.Text));
                Ui.Do(form, Ui.Find<Button>(form, "cmdCancel").PerformClick);
            });
        }

        [Fact]
        public void Customer_lookup_pages_shows_details_and_returns_the_chosen_customer()
        {
            // This request carries CUSTOMER as element text; the product tests send an empty
            // GetData.
            string xml = Ui.Run<CustomerSearch>(() => plugin.PerformAction(IPlugIn.PlugInAction.GetData, "<GetData>CUSTOMER</GetData>"), form =>
            {
                var results = Ui.Find<ListBox>(form, "lstResults");
                var more = Ui.Find<Button>(form, "cmdMore");
                Search(form, "springfield");
                // The StandIn server pages by three, so the first page holds three of the four
                // matches and shows More; More then adds the last match and hides itself.
                Ui.WaitFor(() => Ui.On(form, () => results.Items.Count == 3 && more.Visible));
                Ui.Do(form, more.PerformClick);
                Ui.WaitFor(() => Ui.On(form, () => results.Items.Count == 4 && !more.Visible));

                Ui.Do(form, () => results.SelectedIndex = 1);
                Assert.Equal("Marlow, Ben", Ui.On(form, () => Ui.Find<Label>(form, "lblLine1").Text));
                Assert.Equal("Springfield, OR 97478", Ui.On(form, () => Ui.Find<Label>(form, "lblLine3").Text));
                Ui.Do(form, Ui.Find<Button>(form, "cmdOK").PerformClick);
            });

            // The customer comes back as one Customer element under a Products root, with Name
            // holding only the first part of the heading shown in lblLine1.
            var root = XDocument.Parse(xml).Root;
            Assert.Equal("Products", root.Name.LocalName);
            var customer = Assert.Single(root.Elements());
            Assert.Equal("Customer", customer.Name.LocalName);
            Assert.Equal("Marlow", (string)customer.Element("Name"));
            Assert.Equal("88 Birch Lane", (string)customer.Element("AddressLine1"));
        }

        [Fact]
        public void Product_lookup_shows_each_code_and_returns_the_chosen_product()
        {
            string xml = Ui.Run<ProductSearch>(() => plugin.PerformAction(IPlugIn.PlugInAction.GetData, "<GetData />"), form =>
            {
                var results = Ui.Find<ListBox>(form, "lstResults");
                var more = Ui.Find<Button>(form, "cmdMore");
                // One string for the whole pane: the four labels joined by "|", then the colours
                // joined by commas; an empty label shows as "||".
                Func<string> pane = () => Ui.On(form, () => string.Join("|", new[] { "lblLine1", "lblLine2", "lblLine3", "lblLine4" }
                    .Select(name => Ui.Find<Label>(form, name).Text)) + "|" + string.Join(",", Ui.Find<ListBox>(form, "lstColors").Items.Cast<object>()));
                Search(form, "harbour");
                Ui.WaitFor(() => Ui.On(form, () => results.Items.Count == 3 && more.Visible));
                // Nothing was clicked yet, so this also checks that the first result is selected
                // when the results arrive.
                Assert.Equal("Carpet/Roll|Style number: HT-100|Width: 12'||Sand,Slate,Moss", pane());
                Ui.Do(form, more.PerformClick);
                Ui.WaitFor(() => Ui.On(form, () => results.Items.Count == 4 && !more.Visible));

                Ui.Do(form, () => results.SelectedIndex = 2);
                Assert.Equal("Ceramic w/grout|Style number: HS-300|12 x 24||Ash,Bone", pane());
                Ui.Do(form, () => results.SelectedIndex = 3);
                // No width or pattern leaves lblLine3 and lblLine4 empty.
                Assert.Equal("Vinyl/Roll|Style number: HV-600|||Pebble", pane());
                Ui.Do(form, () => results.SelectedIndex = 1);
                // Coming after index 3, this passes only if every label and the colour list are
                // rewritten.
                Assert.Equal("Carpet/Roll|Style number: HD-200|Width: 12'|Pattern: 24 x 36  Drop|Claret,Navy", pane());
                Ui.Do(form, Ui.Find<Button>(form, "cmdOK").PerformClick);
            });

            var root = XDocument.Parse(xml).Root;
            Assert.Equal("Products", root.Name.LocalName);
            var product = Assert.Single(root.Elements("Product"));
            // code and number are attributes of Product, and no code child element remains.
            Assert.Equal("RollCarpet", (string)product.Attribute("code"));
            Assert.Equal("HD-200", (string)product.Attribute("number"));
            Assert.Null(product.Element("code"));
            Assert.Equal("Harbour Damask", (string)product.Element("StyleName"));
            var color = product.Element("Colors").Elements("Color").First();
            Assert.Equal("Claret", color.Value);
            Assert.Equal("HD-200-01", (string)color.Attribute("number"));
            var price = product.Element("Prices").Elements("Price").First();
            Assert.Equal("Retail", (string)price.Attribute("code"));
            Assert.Equal("48", (string)price.Attribute("price"));
        }

        [Fact]
        public void Product_search_that_finds_nothing_says_so_and_cancel_returns_nothing()
        {
            string xml = Ui.Run<ProductSearch>(() => plugin.PerformAction(IPlugIn.PlugInAction.GetData, "<GetData />"), form =>
            {
                Assert.False(Ui.On(form, () => Ui.Find<Button>(form, "cmdSearch").Enabled));
                Search(form, "no such product");
                // lblStatus becoming visible is the sign that an empty reply arrived.
                Ui.WaitFor(() => Ui.On(form, () => Ui.Find<Label>(form, "lblStatus").Visible));
                Ui.Do(form, Ui.Find<Button>(form, "cmdCancel").PerformClick);
            });

            Assert.Equal("", xml);
        }

        [Fact]
        public void Export_uploads_existing_plans_then_sends_the_worksheet_without_paths()
        {
            // Written one level above standIn.Folder; the uploaded copy appears inside that folder
            // as Id-cutplan.png.
            var cutPlan = Path.Combine(standIn.Folder, "..", "cutplan.png");
            File.WriteAllText(cutPlan, "cut plan");
            var worksheet = new XElement("Worksheet", new XElement("Room",
                new XElement("CutPlanPath", cutPlan), new XElement("RoomPlanPath", cutPlan + ".missing"))).ToString();
            // Earlier worksheets stay in the folder, so the new one is found as the difference
            // from this list.
            var before = Directory.GetFiles(standIn.Folder, "worksheet-*");

            Assert.Equal("Export worksheet: Success", ExportAndReadMessageBox(worksheet));

            var kept = XDocument.Load(Directory.GetFiles(standIn.Folder, "worksheet-*").Except(before).Single());
            // Both PlanPath elements, including the one for the missing file, are removed from
            // what is sent.
            Assert.DoesNotContain(kept.Descendants(), e => e.Name.LocalName.EndsWith("PlanPath"));
            var attachment = Assert.Single(kept.Root.Element("Attachments").Elements("Attachment"));
            // Type CutPlan matches the CutPlanPath element the file came from; FileName is the
            // bare name without its folder.
            Assert.Equal("CutPlan", (string)attachment.Attribute("Type"));
            Assert.Equal("cutplan.png", (string)attachment.Attribute("FileName"));
            // Each upload is saved as Id-filename, so the Id in the worksheet locates the uploaded
            // copy.
            Assert.Equal("cut plan", File.ReadAllText(Path.Combine(standIn.Folder, attachment.Attribute("Id").Value + "-cutplan.png")));

            // With a wrong API ID every call is refused, and the box shows the error text in place
            // of Success.
            standIn.UseSettings("wrong");
            Assert.Equal("Error from plug-in: The User ID or API ID is not valid.", ExportAndReadMessageBox(worksheet));
        }

        /// <summary>
        /// Returns the caption and text of the message box that the export shows; under Mono a
        /// message box is a form that keeps its text in a field.
        /// </summary>
        private string ExportAndReadMessageBox(string worksheet)
        {
            string shown = null;
            Ui.Run<Form>(() => plugin.PerformAction(IPlugIn.PlugInAction.ExportWorksheet, worksheet), box =>
            {
                // GetField returns null when the field is absent, and GetValue then throws, so
                // this works only where the message box form has msgbox_text.
                var text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                shown = Ui.On(box, () => box.Text) + ": " + text;
                // A message box blocks its caller until it is closed, so closing it lets the
                // export call return.
                Ui.Do(box, box.Close);
            });
            return shown;
        }
    }
}
