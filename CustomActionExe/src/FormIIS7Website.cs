/*
 * A dialog for choosing among the IIS 7 sites read through Microsoft.Web.Administration. The
 * caller assigns WebSites, which refills the drop-down with one WebSiteComboBoxItem per site,
 * tagged with its Site. After OK the caller reads ChosenSite. The drop-down list style allows only
 * listed sites to be picked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Web.Administration;

namespace CustomActionExe
{
    /// <summary>
    /// Lets the user pick the IIS 7 (or later) web site that receives the applications.
    /// </summary>
    public class FormIIS7Website : System.Windows.Forms.Form
    {
        private SiteCollection _webSites = null;

        private System.Windows.Forms.Label labelTop;
        private System.Windows.Forms.ComboBox comboBoxSites;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        public FormIIS7Website()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The server's sites to choose from, listed by name.
        /// </summary>
        public SiteCollection WebSites
        {
            get { return _webSites; }
            set
            {
                _webSites = value;
                // Clearing first lets WebSites be assigned again without duplicate entries; null
                // leaves the list empty.
                comboBoxSites.Items.Clear();
                if (_webSites != null)
                {
                    foreach (Site site in _webSites)
                    {
                        comboBoxSites.Items.Add(new WebSiteComboBoxItem(site.Name, site));
                    }
                }
                // The first site is preselected, so OK yields a site whenever any are listed; with
                // none, ChosenSite returns null.
                if (comboBoxSites.Items.Count > 0)
                {
                    comboBoxSites.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// The site chosen, or null when none is listed.
        /// </summary>
        public Site ChosenSite
        {
            get
            {
                WebSiteComboBoxItem item = comboBoxSites.SelectedItem as WebSiteComboBoxItem;
                return (item == null) ? null : (Site)item.Tag;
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
