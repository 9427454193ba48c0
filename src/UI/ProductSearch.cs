/*
 * A modal dialog for picking one product. The user types a filter, and Search sends it, together
 * with SearchCategory and a page number, to BoostApiService.ProductSearch, then fills the result
 * list with the DesktopProduct objects it returns. Selecting a result fills the details and color
 * panes. Select or a double-click stores that result in SelectedProduct and closes the dialog with
 * DialogResult.OK. SearchText and SearchPage carry state from the first search to each More
 * Results click, which appends the next page. SetDialogBusyState locks the controls while a
 * request is running.
 */
using TalraVan.BoostApi;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraVan.UI
{
    public class ProductSearch : System.Windows.Forms.Form
    {
        /// <summary>
        /// Assigned only in cmdOK_Click, just before DialogResult becomes OK, so a caller should
        /// read it only after an OK result.
        /// </summary>
        public DesktopProduct SelectedProduct;

        /// <summary>
        /// Read on every search and passed to the service unchanged, so a caller can set it before
        /// showing the dialog; it is empty by default.
        /// </summary>
        public string SearchCategory = "";
        /// <summary>
        /// A copy of the search box taken when a new search starts, so More Results keeps asking
        /// for the original text even if the box has been edited since.
        /// </summary>
        private string SearchText = "";
        /// <summary>
        /// Zero-based page index: a new search sets it to 0, each More Results click raises it by
        /// one, and a failed More request lowers it again.
        /// </summary>
        private int SearchPage = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Button cmdSearch;
        private System.Windows.Forms.ListBox lstResults;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblLine2;
        private System.Windows.Forms.Label lblLine1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label lblLine3;
        private System.Windows.Forms.Label lblLine4;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Button cmdMore;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ListBox lstColors;

        public ProductSearch()
        {
            InitializeComponent();
            ResetDialogState();
        }

        private void ResetDialogState()
        {
            // Clear the search box
            txtSearch.Text = "";

            // Clear the search results
            lstResults.Items.Clear();

            // Hide More Results button
            // This will be shown if the search reports more results available
            cmdMore.Visible = false;

            // Hide the "No results" message
            lblStatus.Visible = false;

            // Hide any error messages from past attempts
            lblError.Visible = false;

            // Disable the OK button because nothing is selected by default
            cmdOK.Enabled = false;

            // Disable the Search button until the user has entered a filter
            cmdSearch.Enabled = false;

            // Clear the product information display
            lblLine1.Text = "";
            lblLine2.Text = "";
            lblLine3.Text = "";
            lblLine4.Text = "";

            // Clear the color choices
            lstColors.Items.Clear();
        }

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // The OK button was clicked. First, make sure that a search result
            // was selected by the user. If so, store it in the public variable
            // so it can be returned to the caller.

            if (lstResults.SelectedItem != null)
            {
                // The as cast gives null if the item is not a DesktopProduct. Setting DialogResult
                // closes a dialog shown with ShowDialog.
                SelectedProduct = lstResults.SelectedItem as DesktopProduct;
                DialogResult = DialogResult.OK;
            }
        }

        #region Search Results Handlers

        private void lstResults_DoubleClick(object sender, System.EventArgs e)
        {
            // If the user double-clicks on a result, act as if they
            // clicked the OK button.

            cmdOK_Click(sender, e);
        }

        /// <summary>
        /// Fires on user clicks and also when Search sets SelectedIndex to 0, so the first result's
        /// details appear without a click.
        /// </summary>
        private void lstResults_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The selected item has changed. Enable the OK button if anything is
            // selected. Then update the product info to match the selected product.

            cmdOK.Enabled = (lstResults.SelectedIndex >= 0);

            // When the selection is cleared, for example by Items.Clear in a new search, nothing
            // below runs and both panes keep their current content.
            if (lstResults.SelectedItem != null)
            {
                // Get the selected product
                var product = lstResults.SelectedItem as DesktopProduct;

                // Display the general product details
                switch (product.code)
                {
                    // Carpet shows its width and, when known, its pattern repeat. For example,
                    // PatternWidth "12", PatternHeight "12" and PatternDrop 1 give "Pattern: 12 x
                    // 12  Drop", with two spaces before Drop.
                    case "RollCarpet":
                        {
                            // Product Details Pane
                            lblLine1.Text = GetDisplayCategory(product.code);
                            lblLine2.Text = "Style number: " + product.number;
                            lblLine3.Text = "Width: " + product.LabelWidth;
                            lblLine4.Text = "";
                            if (!string.IsNullOrEmpty(product.PatternWidth))
                                lblLine4.Text =
                                    "Pattern: " +
                                    product.PatternWidth + " x " +
                                    product.PatternHeight + " " +
                                    (product.PatternDrop > 0 ? " Drop" : "");

                            // Color Options Pane
                            lstColors.Items.Clear();
                            if (product.Colors != null)
                                foreach (DesktopProductColor color in product.Colors)
                                    lstColors.Items.Add(color);
                            break;
                        }
                    // These four codes show only the category and style number, with no size
                    // lines.
                    case "RollVinyl":
                    case "RollWallpaper":
                    case "ItemMisc":
                    case "ItemService":
                        {
                            // Product Details Pane
                            lblLine1.Text = GetDisplayCategory(product.code);
                            lblLine2.Text = "Style number: " + product.number;
                            lblLine3.Text = "";
                            lblLine4.Text = "";

                            // Color Options Pane
                            lstColors.Items.Clear();
                            if (product.Colors != null)
                                foreach (DesktopProductColor color in product.Colors)
                                    lstColors.Items.Add(color);
                            break;
                        }
                    default:
                        {
                            // Product Details Pane
                            lblLine1.Text = GetDisplayCategory(product.code);
                            lblLine2.Text = "Style number: " + product.number;
                            lblLine3.Text = product.PatternWidth + " x " + product.PatternHeight;
                            lblLine4.Text = "";

                            // Color Options Pane
                            lstColors.Items.Clear();
                            if (product.Colors != null)
                                foreach (DesktopProductColor color in product.Colors)
                                    lstColors.Items.Add(color);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Given a product classification code, returns the name
        /// that should be displayed to the user.
        /// </summary>
        private string GetDisplayCategory(string code)
        {
            // Any code not listed, including null, falls through to the generic "Product" label.
            switch (code)
            {
                case "RollCarpet": return "Carpet/Roll";
                case "TileCeramic": return "Ceramic w/grout";
                case "TileLaminate": return "Laminate/Tile";
                case "PlankLaminate": return "Laminate/Plank";
                case "ItemMisc": return "Miscellaneous";
                case "ItemService": return "Services";
                case "RollSlab": return "Slab";
                case "TileOther": return "Tile";
                case "RollVinyl": return "Vinyl/Roll";
                case "RollWallpaper": return "Wallpaper/Roll";
                case "TileWood": return "Wood/Tile";
                case "PlankWood": return "Wood/Plank";
            }

            return "Product";
        }

        #endregion

        #region Search Event Handlers

        private void txtSearch_TextChanged(object sender, System.EventArgs e)
        {
            // Disable the search button if there's nothing to search for.
            cmdSearch.Enabled = (txtSearch.Text.Length > 0);
        }

        /// <summary>
        /// async void is needed for an event handler; the bool that Search returns is discarded.
        /// </summary>
        private async void cmdSearch_Click(object sender, System.EventArgs e)
        {
            // A search on a new search string is being requested. Clear the results.
            await Search(true);
        }

        private async void cmdMore_Click(object sender, System.EventArgs e)
        {
            // A search on the next page is being requested.
            await Search(false);
        }

        /// <summary>
        /// Searches for products matching the search criteria and displays the
        /// results in the list. If newSearch is true, the current results are 
        /// replaced by the new results. If false, the new results are appended to
        /// the existing search results.
        /// </summary>
        private async Task<bool> Search(bool newSearch)
        {
            // If this is a new search, reset the search page counter
            // and clear the search results. If this is a continuing search,
            // increment the search page only.

            if (newSearch)
            {
                // Remember the search string
                SearchText = txtSearch.Text;
                SearchPage = 0;

                // Clear the search results on the UI
                this.Invoke(new MethodInvoker(() => { lstResults.Items.Clear(); }));
            }
            else
            {
                // Incremented before the request, and put back if it fails, so the next More
                // Results click asks for the same page again.
                SearchPage++;
            }

            // Invoke runs the delegate on the form's thread and waits for it. The click handlers
            // already run there, and the awaits resume there, so each Invoke completes before the
            // next line.
            this.Invoke(new MethodInvoker(() => { SetDialogBusyState(true); }));

            // Send the request to the web service
            try
            {
                // The controls stay locked until this await finishes, so a second Search or More
                // click cannot start a request that overlaps this one.
                var results = await BoostApiService.ProductSearch(
                    SearchText, 
                    SearchCategory, 
                    SearchPage);

                // Show the results
                this.Invoke(new MethodInvoker(() =>
                {
                    SetDialogBusyState(false);

                    // On a null result only the busy state is cleared; the list, the "No records
                    // found" label and More Results keep their previous state.
                    if (results != null)
                    {
                        foreach (var product in results.Products)
                        {
                            lstResults.Items.Add(product);
                        }

                        // Selecting index 0 also applies when a page is appended. With 20 results
                        // showing and 20 more added, the selection moves back to the first of all
                        // 40.
                        if (lstResults.Items.Count > 0)
                        {
                            lstResults.SelectedIndex = 0;
                        }

                        // Show "No records found" when the search found nothing
                        lblStatus.Visible = (lstResults.Items.Count == 0);

                        // Show More Results button if there's a next page
                        cmdMore.Visible = results.MoreAvailable;

                        // Enable OK if we have results
                        cmdOK.Enabled = (lstResults.SelectedIndex >= 0);
                    }
                }));
            }
            catch (Exception ex)
            {
                // On a failed new search the list has already been cleared and SearchText already
                // replaced, so there is nothing to restore.
                if (!newSearch) SearchPage--;
                this.Invoke(new MethodInvoker(() =>
                {
                    SetDialogBusyState(false);
                    // The order matters because both calls use the same label: clearing the busy
                    // state hides "Searching...", then the error message is written into it and
                    // shown.
                    SetErrorState(ex.Message);
                }));
            }
            // Success and failure both return true; failures are reported only through the error
            // label.
            return true;
        }

        /// <summary>
        /// Puts the dialog into a busy state by disabling all of the available actions.
        /// Call again with False to restore normal operation.
        /// </summary>
        private void SetDialogBusyState(bool busy)
        {
            // OK is enabled only when the dialog is not busy and a result is selected.
            cmdOK.Enabled = !busy && !(lstResults.SelectedIndex < 0);
            // Only the enabled state changes here; Search decides whether More Results is visible.
            cmdMore.Enabled = !busy;
            cmdSearch.Enabled = !busy;
            lstResults.Enabled = !busy;
            txtSearch.Enabled = !busy;

            if (busy)
            {
                // The error label also serves as the busy indicator, so a new search replaces any
                // earlier error text.
                lblError.Text = "Searching...";
                lblError.Visible = true;
            }
            else
            {
                lblError.Visible = false;
            }
        }

        /// <summary>
        /// Shows the message in the red error label; it stays visible until the next call to
        /// SetDialogBusyState.
        /// </summary>
        private void SetErrorState(string message)
        {
            lblError.Text = message;
            lblError.Visible = true;
        }

        #endregion

        /// <summary>
        /// Disposes the components container when there is one, then lets the base form dispose its
        /// child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and wires the event handlers. AcceptButton makes Enter
        /// press Search, and CancelButton makes Escape press Cancel, whose DialogResult of Cancel
        /// closes the dialog. Layout is suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.cmdSearch = new System.Windows.Forms.Button();
            this.lstResults = new System.Windows.Forms.ListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblLine1 = new System.Windows.Forms.Label();
            this.lblLine2 = new System.Windows.Forms.Label();
            this.lblLine3 = new System.Windows.Forms.Label();
            this.lblLine4 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lstColors = new System.Windows.Forms.ListBox();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.lblError = new System.Windows.Forms.Label();
            this.cmdMore = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();


            // Product Search Box
            this.txtSearch.AcceptsReturn = true;
            this.txtSearch.Location = new Point(22, 22);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new Size(413, 20);
            this.txtSearch.TabIndex = 0;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);

            // 
            // cmdSearch
            // 
            this.cmdSearch.Location = new Point(441, 20);
            this.cmdSearch.Name = "cmdSearch";
            this.cmdSearch.Size = new Size(75, 23);
            this.cmdSearch.TabIndex = 1;
            this.cmdSearch.Text = "Search";
            this.cmdSearch.UseVisualStyleBackColor = true;
            this.cmdSearch.Click += new System.EventHandler(this.cmdSearch_Click);

            // 
            // lstResults
            // 
            this.lstResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lstResults.FormattingEnabled = true;
            this.lstResults.Location = new Point(22, 57);
            this.lstResults.Name = "lstResults";
            this.lstResults.Size = new Size(268, 212);
            this.lstResults.TabIndex = 2;
            this.lstResults.SelectedIndexChanged += new System.EventHandler(this.lstResults_SelectedIndexChanged);
            this.lstResults.DoubleClick += new System.EventHandler(this.lstResults_DoubleClick);

            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.flowLayoutPanel1);
            this.groupBox1.Location = new Point(296, 57);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(302, 120);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Product Details";

            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.lblLine1);
            this.flowLayoutPanel1.Controls.Add(this.lblLine2);
            this.flowLayoutPanel1.Controls.Add(this.lblLine3);
            this.flowLayoutPanel1.Controls.Add(this.lblLine4);
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new Point(3, 16);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(296, 101);
            this.flowLayoutPanel1.TabIndex = 4;
            this.flowLayoutPanel1.WrapContents = false;

            // 
            // lblLine1
            // 
            this.lblLine1.AutoSize = true;
            this.lblLine1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLine1.Location = new Point(3, 2);
            this.lblLine1.Margin = new Padding(3, 2, 3, 5);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new Size(42, 13);
            this.lblLine1.TabIndex = 0;
            this.lblLine1.Text = "Line 1";

            // 
            // lblLine2
            // 
            this.lblLine2.AutoSize = true;
            this.lblLine2.Location = new Point(3, 20);
            this.lblLine2.Margin = new Padding(3, 0, 3, 5);
            this.lblLine2.Name = "lblLine2";
            this.lblLine2.Size = new Size(36, 13);
            this.lblLine2.TabIndex = 1;
            this.lblLine2.Text = "Line 2";

            // 
            // lblLine3
            // 
            this.lblLine3.AutoSize = true;
            this.lblLine3.Location = new Point(3, 38);
            this.lblLine3.Margin = new Padding(3, 0, 3, 5);
            this.lblLine3.Name = "lblLine3";
            this.lblLine3.Size = new Size(36, 13);
            this.lblLine3.TabIndex = 2;
            this.lblLine3.Text = "Line 3";

            // 
            // lblLine4
            // 
            this.lblLine4.AutoSize = true;
            this.lblLine4.Location = new Point(3, 56);
            this.lblLine4.Name = "lblLine4";
            this.lblLine4.Size = new Size(57, 13);
            this.lblLine4.TabIndex = 3;
            this.lblLine4.Text = "lblSoldTo4";

            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.lstColors);
            this.groupBox2.Location = new Point(299, 183);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(302, 120);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Color Options";

            // 
            // lstColors
            // 
            this.lstColors.Dock = DockStyle.Fill;
            this.lstColors.FormattingEnabled = true;
            this.lstColors.Location = new Point(3, 16);
            this.lstColors.Name = "lstColors";
            this.lstColors.Size = new Size(296, 101);
            this.lstColors.TabIndex = 0;

            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(527, 318);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;

            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdOK.Location = new Point(446, 317);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new Size(75, 23);
            this.cmdOK.TabIndex = 7;
            this.cmdOK.Text = "Select";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);

            // 
            // lblError
            // 
            this.lblError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblError.AutoSize = true;
            this.lblError.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblError.Location = new Point(19, 317);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(63, 17);
            this.lblError.TabIndex = 8;
            this.lblError.Text = "ERROR";
            this.lblError.Visible = false;

            // 
            // cmdMore
            // 
            this.cmdMore.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdMore.Location = new Point(185, 271);
            this.cmdMore.Name = "cmdMore";
            this.cmdMore.Size = new Size(105, 23);
            this.cmdMore.TabIndex = 9;
            this.cmdMore.Text = "More Results";
            this.cmdMore.UseVisualStyleBackColor = true;
            this.cmdMore.Visible = false;
            this.cmdMore.Click += new System.EventHandler(this.cmdMore_Click);

            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(22, 276);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(89, 13);
            this.lblStatus.TabIndex = 10;
            this.lblStatus.Text = "No records found";
            this.lblStatus.Visible = false;

            // 
            // ProductSearch
            // 
            this.AcceptButton = this.cmdSearch;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(615, 352);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.cmdMore);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lstResults);
            this.Controls.Add(this.cmdSearch);
            this.Controls.Add(this.txtSearch);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProductSearch";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Product Search";
            this.groupBox1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
