/*
 * Edits the API ID and User ID held in the saved settings and checks them with BoostApiService.
 * The constructor loads one SettingsData and fills both boxes from it. Each Save click writes the
 * box values back into that same object, saves it, calls BoostApiService.Reset, and only then
 * awaits VerifyAsync, so the check runs after the new values are written. Success puts the account
 * and user names in lblStatus; any exception from the verify call clears the status text and shows
 * its message in the red lblError label.
 */
using TalraVan.BoostApi;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraVan
{
    /// <summary>
    /// Settings dialog: shows the saved API ID and User ID, saves what the user enters and checks
    /// it with the service, showing what the service says about the account.
    /// </summary>
    public class Configure : System.Windows.Forms.Form
    {
        private SettingsData SavedSettings;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblApiID;
        private System.Windows.Forms.TextBox txtApiID;
        private System.Windows.Forms.Label lblUserID;
        private System.Windows.Forms.TextBox txtUserID;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblError;

        public Configure()
        {
            InitializeComponent();

            // The loaded settings are kept so that saving leaves their other values as they were.
            SavedSettings = Settings.Load();
            txtApiID.Text = SavedSettings.ApiID;
            txtUserID.Text = SavedSettings.UserID;
        }

        /// <summary>
        /// Click handlers must match the void EventHandler signature, hence async void; failures of
        /// the verify call are caught inside SaveAndVerify.
        /// </summary>
        private async void cmdSave_Click(object sender, System.EventArgs e)
        {
            await SaveAndVerify();
        }

        /// <summary>
        /// Saves the entered values, makes the service reload them and verifies them with the
        /// service. The result, or the service's refusal, is shown on the dialog.
        /// </summary>
        private async Task SaveAndVerify()
        {
            SavedSettings.ApiID = txtApiID.Text;
            SavedSettings.UserID = txtUserID.Text;
            Settings.Save(SavedSettings);
            BoostApiService.Reset();

            // Hides any earlier error before a new attempt.
            lblError.Visible = false;
            lblStatus.Text = "Verifying...";
            // Disabled while awaiting so a second click cannot start another verify; it is
            // re-enabled after both success and failure.
            cmdSave.Enabled = false;
            try
            {
                PlugInInfo info = await BoostApiService.VerifyAsync();
                // Two lines joined by Environment.NewLine; lblStatus is 40 pixels tall to fit
                // both.
                lblStatus.Text = "Verified account: " + info.AccountName + Environment.NewLine +
                                 "User: " + info.UserName;
            }
            catch (Exception ex)
            {
                lblStatus.Text = "";
                lblError.Text = ex.Message;
                lblError.Visible = true;
            }
            cmdSave.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// cmdSave is the AcceptButton, and cmdCancel, with DialogResult.Cancel, is the
        /// CancelButton, so Enter saves and Escape closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblApiID = new System.Windows.Forms.Label();
            this.txtApiID = new System.Windows.Forms.TextBox();
            this.lblUserID = new System.Windows.Forms.Label();
            this.txtUserID = new System.Windows.Forms.TextBox();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // 
            // lblApiID
            // 
            this.lblApiID.AutoSize = true;
            this.lblApiID.Location = new Point(22, 25);
            this.lblApiID.Name = "lblApiID";
            this.lblApiID.Size = new Size(41, 13);
            this.lblApiID.TabIndex = 0;
            this.lblApiID.Text = "API ID:";

            // 
            // txtApiID
            // 
            this.txtApiID.Location = new Point(100, 22);
            this.txtApiID.Name = "txtApiID";
            this.txtApiID.Size = new Size(300, 20);
            this.txtApiID.TabIndex = 1;

            // 
            // lblUserID
            // 
            this.lblUserID.AutoSize = true;
            this.lblUserID.Location = new Point(22, 55);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Size = new Size(46, 13);
            this.lblUserID.TabIndex = 2;
            this.lblUserID.Text = "User ID:";

            // 
            // txtUserID
            // 
            this.txtUserID.Location = new Point(100, 52);
            this.txtUserID.Name = "txtUserID";
            this.txtUserID.Size = new Size(300, 20);
            this.txtUserID.TabIndex = 3;

            // 
            // lblStatus
            // 
            this.lblStatus.Location = new Point(22, 85);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(378, 40);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "";

            // 
            // lblError
            // 
            this.lblError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblError.AutoSize = true;
            this.lblError.BackColor = System.Drawing.Color.FromArgb(255, 192, 192);
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblError.Location = new Point(19, 130);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(63, 17);
            this.lblError.TabIndex = 5;
            this.lblError.Text = "ERROR";
            this.lblError.Visible = false;

            // 
            // cmdSave
            // 
            this.cmdSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdSave.Location = new Point(244, 160);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new Size(75, 23);
            this.cmdSave.TabIndex = 6;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);

            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(325, 160);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "Close";
            this.cmdCancel.UseVisualStyleBackColor = true;

            // 
            // Configure
            // 
            this.AcceptButton = this.cmdSave;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(422, 195);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtUserID);
            this.Controls.Add(this.lblUserID);
            this.Controls.Add(this.txtApiID);
            this.Controls.Add(this.lblApiID);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configure";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "AltaVik API Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
