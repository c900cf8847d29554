/*
 * A dialog for choosing among IIS 6 metabase web sites reached through System.DirectoryServices.
 * The caller assigns WebSites, which refills the drop-down with one entry per DirectoryEntry,
 * tagged with that entry. After OK the caller reads ChosenSite as an ADSI path. The first site is
 * preselected whenever any are listed.
 */
using System;
using System.Collections;
using System.DirectoryServices;
using System.Drawing;
using System.Windows.Forms;

namespace CustomActionExe
{
    /// <summary>
    /// Lets the user pick the IIS 6 (metabase) web site that receives the virtual directories.
    /// </summary>
    public class FormWebsite : System.Windows.Forms.Form
    {
        private ArrayList _webSites = null;

        private System.Windows.Forms.Label labelTop;
        private System.Windows.Forms.ComboBox comboBoxSites;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        public FormWebsite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The IIsWebServer DirectoryEntry objects to choose from, listed by ServerComment.
        /// </summary>
        public ArrayList WebSites
        {
            get { return _webSites; }
            set
            {
                _webSites = value;
                comboBoxSites.Items.Clear();
                if (_webSites != null)
                {
                    // Every element of the ArrayList must be a DirectoryEntry; otherwise the
                    // foreach cast throws InvalidCastException.
                    foreach (DirectoryEntry de in _webSites)
                    {
                        // The site's ServerComment is shown when it has a value. Otherwise the
                        // entry's Name is shown, for example the site number.
                        string strName = (de.Properties["ServerComment"].Count > 0) ? (string)de.Properties["ServerComment"][0] : de.Name;
                        comboBoxSites.Items.Add(new WebSiteComboBoxItem(strName, de));
                    }
                }
                if (comboBoxSites.Items.Count > 0)
                {
                    comboBoxSites.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// ADSI path of the chosen site's root application ("IIS://host/W3SVC/n/Root"), the form
        /// SetupForm uses when there is one site only.
        /// </summary>
        public string ChosenSite
        {
            get
            {
                WebSiteComboBoxItem item = comboBoxSites.SelectedItem as WebSiteComboBoxItem;
                return (item == null) ? null : ((DirectoryEntry)item.Tag).Path + "/Root";
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelTop = new System.Windows.Forms.Label();
            this.comboBoxSites = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelTop.Location = new System.Drawing.Point(12, 12);
            this.labelTop.Size = new System.Drawing.Size(360, 32);
            this.labelTop.Text = "This machine has more than one web site. Choose the one to install the server on.";
            this.comboBoxSites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSites.Location = new System.Drawing.Point(12, 50);
            this.comboBoxSites.Size = new System.Drawing.Size(360, 21);
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(216, 86);
            this.buttonOK.Text = "OK";
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 86);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 122);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelTop, this.comboBoxSites, this.buttonOK, this.buttonCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose a Web Site";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
