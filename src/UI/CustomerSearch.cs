/*
 * Lets the user find a customer through BoostApiService.CustomerSearch and pick one. A new search
 * records the typed text and starts at page 0. More Results asks for the next page with that same
 * recorded text and appends it to lstResults, whose items are DesktopCustomer objects shown by
 * ToString. While a request runs, every control is disabled and lblError reads "Searching..."; a
 * failure puts the exception message there instead. Selecting an item fills four detail labels,
 * and OK or a double-click copies it to SelectedCustomer and closes the dialog.
 */
using TalraVan.BoostApi;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraVan.UI
{
    /// <summary>
    /// Modal picker: the caller shows the dialog and reads SelectedCustomer only when the result
    /// is DialogResult.OK.
    /// </summary>
    public class CustomerSearch : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set only by cmdOK_Click; stays null after Cancel.
        /// </summary>
        public DesktopCustomer SelectedCustomer;

        /// <summary>
        /// Captured only by a new search, so More keeps using it even after txtSearch is edited.
        /// </summary>
        private string SearchText = "";
        /// <summary>
        /// The zero-based page last asked for: a search followed by two More clicks makes it 2, and
        /// a failed More puts it back.
        /// </summary>
        private int SearchPage = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Button cmdSearch;
        private System.Windows.Forms.ListBox lstResults;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblLine1;
        private System.Windows.Forms.Label lblLine2;
        private System.Windows.Forms.Label lblLine3;
        private System.Windows.Forms.Label lblLine4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Button cmdMore;
        private System.Windows.Forms.Label lblStatus;

        public CustomerSearch()
        {
            InitializeComponent();
            // Leaves Search disabled until txtSearch_TextChanged sees some text.
            ResetDialogState();
        }

        private void ResetDialogState()
        {
            txtSearch.Text = "";
            lstResults.Items.Clear();
            cmdMore.Visible = false;
            lblStatus.Visible = false;
            lblError.Visible = false;
            cmdOK.Enabled = false;
            cmdSearch.Enabled = false;
            lblLine1.Text = "";
            lblLine2.Text = "";
            lblLine3.Text = "";
            lblLine4.Text = "";
        }

        /// <summary>
        /// With no selection the click does nothing and the dialog stays open; setting DialogResult
        /// closes a modal form.
        /// </summary>
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            if (lstResults.SelectedItem != null)
            {
                SelectedCustomer = lstResults.SelectedItem as DesktopCustomer;
                DialogResult = DialogResult.OK;
            }
        }

        #region Search Results Handlers

        private void lstResults_DoubleClick(object sender, System.EventArgs e)
        {
            // Shares the OK path, so a double-click with nothing selected is ignored.
            cmdOK_Click(sender, e);
        }

        private void lstResults_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Enable the OK button if anything is selected, then show the selected customer.
            cmdOK.Enabled = (lstResults.SelectedIndex >= 0);

            if (lstResults.SelectedItem != null)
            {
                var customer = lstResults.SelectedItem as DesktopCustomer;

                // ToString supplies the heading line, in the same form the list shows.
                lblLine1.Text = customer.ToString();
                // Trim removes the joining space when AddressLine2 is empty: "A" and "" give "A".
                lblLine2.Text = (customer.AddressLine1 + " " + customer.AddressLine2).Trim();
                // City "X", State "Y" and PostalCode "123" give "X, Y 123".
                lblLine3.Text = customer.City + ", " + customer.State + " " + customer.PostalCode;
                // Two spaces join phone and email; Trim drops them when either is empty.
                lblLine4.Text = (customer.Phone + "  " + customer.Email).Trim();
            }
        }

        #endregion

        #region Search Event Handlers

        private void txtSearch_TextChanged(object sender, System.EventArgs e)
        {
            // Disable the search button if there's nothing to search for.
            cmdSearch.Enabled = (txtSearch.Text.Length > 0);
        }

        private async void cmdSearch_Click(object sender, System.EventArgs e)
        {
            await Search(true);
        }

        private async void cmdMore_Click(object sender, System.EventArgs e)
        {
            await Search(false);
        }

        /// <summary>
        /// Searches for customers matching the search text. A new search replaces the results;
        /// otherwise the next page is appended to them.
        /// </summary>
        private async Task<bool> Search(bool newSearch)
        {
            if (newSearch)
            {
                SearchText = txtSearch.Text;
                SearchPage = 0;
                // Invoke runs the delegate on the form's thread; when called from that thread, as
                // here, it runs at once.
                this.Invoke(new MethodInvoker(() => { lstResults.Items.Clear(); }));
            }
            else
            {
                // Stepped before the request so that it names the next page; the catch steps it
                // back.
                SearchPage++;
            }

            this.Invoke(new MethodInvoker(() => { SetDialogBusyState(true); }));

            try
            {
                // A null reply leaves the list as it was once the busy state is cleared.
                var results = await BoostApiService.CustomerSearch(SearchText, SearchPage);

                this.Invoke(new MethodInvoker(() =>
                {
                    SetDialogBusyState(false);

                    if (results != null)
                    {
                        // Appended rather than replaced, so pages of 3 and 1 give 4 items.
                        foreach (var customer in results.Customers)
                        {
                            lstResults.Items.Add(customer);
                        }

                        if (lstResults.Items.Count > 0)
                        {
                            // Moves the selection to the first item; the change event fills the
                            // details.
                            lstResults.SelectedIndex = 0;
                        }

                        lblStatus.Visible = (lstResults.Items.Count == 0);
                        cmdMore.Visible = results.MoreAvailable;
                        // Needed because SetDialogBusyState(false) above set OK before any item
                        // was added or selected.
                        cmdOK.Enabled = (lstResults.SelectedIndex >= 0);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Lets the next More click ask for the failed page again.
                if (!newSearch) SearchPage--;
                this.Invoke(new MethodInvoker(() =>
                {
                    SetDialogBusyState(false);
                    // Must follow SetDialogBusyState(false), which hides lblError.
                    SetErrorState(ex.Message);
                }));
            }
            // Returns true on both success and failure; the click handlers ignore it.
            return true;
        }

        /// <summary>
        /// Puts the dialog into a busy state by disabling all of the available actions.
        /// Call again with False to restore normal operation.
        /// </summary>
        private void SetDialogBusyState(bool busy)
        {
            cmdOK.Enabled = !busy && !(lstResults.SelectedIndex < 0);
            cmdMore.Enabled = !busy;
            cmdSearch.Enabled = !busy;
            lstResults.Enabled = !busy;
            txtSearch.Enabled = !busy;

            if (busy)
            {
                // lblError doubles as the busy indicator, so busy text and errors share one label.
                lblError.Text = "Searching...";
                lblError.Visible = true;
            }
            else
            {
                lblError.Visible = false;
            }
        }

        private void SetErrorState(string message)
        {
            lblError.Text = message;
            lblError.Visible = true;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton is cmdSearch, so Enter searches rather than selects; cmdCancel carries
        /// DialogResult.Cancel, so clicking it or pressing Escape closes the dialog.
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
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.lblError = new System.Windows.Forms.Label();
            this.cmdMore = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            // Customer Search Box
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
            this.groupBox1.Text = "Customer Details";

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
            this.lblLine1.TabIndex = 0;

            // 
            // lblLine2
            // 
            this.lblLine2.AutoSize = true;
            this.lblLine2.Location = new Point(3, 20);
            this.lblLine2.Margin = new Padding(3, 0, 3, 5);
            this.lblLine2.Name = "lblLine2";
            this.lblLine2.TabIndex = 1;

            // 
            // lblLine3
            // 
            this.lblLine3.AutoSize = true;
            this.lblLine3.Location = new Point(3, 38);
            this.lblLine3.Margin = new Padding(3, 0, 3, 5);
            this.lblLine3.Name = "lblLine3";
            this.lblLine3.TabIndex = 2;

            // 
            // lblLine4
            // 
            this.lblLine4.AutoSize = true;
            this.lblLine4.Location = new Point(3, 56);
            this.lblLine4.Name = "lblLine4";
            this.lblLine4.TabIndex = 3;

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
            // CustomerSearch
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
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lstResults);
            this.Controls.Add(this.cmdSearch);
            this.Controls.Add(this.txtSearch);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomerSearch";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Customer Search";
            this.groupBox1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
