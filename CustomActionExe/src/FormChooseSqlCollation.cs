/*
 * Shows a modal dialog that lists the case-insensitive collations the connected SQL Server reports
 * and returns the chosen collation's name and description. On load it queries the server through
 * the supplied connection and preselects the row whose name equals the default passed to the
 * constructor. If there is no connection or the query throws, a single Latin1 fallback row is
 * shown, already selected. The OK button is enabled only while a row is selected. When the dialog
 * closes, the result is read from the selected row's Tag and text, and an OK with nothing selected
 * is refused.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using VaultLib;
namespace CustomActionExe
{
    /// <summary>
    /// Dialog for choosing the SQL Server database collation.
    /// </summary>
    public class FormChooseSqlCollation : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ListView lvCollations;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Caption for the message box shown when OK is pressed with no row selected.
        /// </summary>
        private string MSGBOXTITLE = String.Format("{0} Server Configuration", Brander.ProductName);
        private System.Data.SqlClient.SqlConnection _conn;
        private string _strCollation = "SQL_Latin1_General_CP1_CI_AS";
        /// <summary>
        /// Paired with the collation name only by convention; Closing replaces it with the selected
        /// row's text when OK is accepted.
        /// </summary>
        private string _strCollationDescription = "Latin1-General, case-insensitive, accent-sensitive, kanatype-insensitive, width-insensitive for Unicode Data, SQL Server Sort Order 52 on Code Page 1252 for non-Unicode Data";
        private System.Windows.Forms.ColumnHeader colHdrCOllate;
        /// <summary>
        /// Set by the OK button's Click and read in Closing alongside DialogResult.
        /// </summary>
        private bool _bOK = false;


        /// <summary>
        /// Holds the constructor's default while the dialog is open; after closing it holds the
        /// selected row's Tag if OK was accepted.
        /// </summary>
        public string Collation
        {
            get { return _strCollation; }
        }

        public string CollationDescription
        {
            get { return _strCollationDescription; }
        }

        /// <summary>
        /// strDefaultCollation replaces the built-in default and picks the preselected row. The
        /// description keeps its Latin1 text until OK is confirmed.
        /// </summary>
        public FormChooseSqlCollation(System.Data.SqlClient.SqlConnection conn, string strDefaultCollation)
        {
            // Load runs a reader on this connection without opening it, so a connection that is
            // not already open throws there and the fallback row is used.
            _conn = conn;

            _strCollation = strDefaultCollation;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lvCollations = new System.Windows.Forms.ListView();
            this.colHdrCOllate = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(392, 280);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(480, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.lvCollations);
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(558, 265);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Choose the database collation";
            // 
            // lvCollations
            // 
            this.lvCollations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
            this.lvCollations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHdrCOllate}
            );
            this.lvCollations.FullRowSelect = true;
            this.lvCollations.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvCollations.HideSelection = false;
            this.lvCollations.LabelWrap = false;
            this.lvCollations.Location = new System.Drawing.Point(6, 24);
            this.lvCollations.MultiSelect = false;
            this.lvCollations.Name = "lvCollations";
            this.lvCollations.Size = new System.Drawing.Size(540, 229);
            this.lvCollations.TabIndex = 1;
            this.lvCollations.View = System.Windows.Forms.View.Details;
            this.lvCollations.Resize += new System.EventHandler(this.lvCollations_Resize);
            this.lvCollations.SelectedIndexChanged += new System.EventHandler(this.lvCollations_SelectedIndexChanged);
            // 
            // colHdrCOllate
            // 
            this.colHdrCOllate.Text = "Collation";
            // 
            // FormChooseSqlCollation
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(574, 309);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormChooseSqlCollation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SQL Server Database Collation";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FormChooseSqlCollation_Closing);
            this.Load += new System.EventHandler(this.FormChooseSqlCollation_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void FormChooseSqlCollation_Load(object sender, System.EventArgs e)
        {
            // The single header-less column is kept at the list's width.
            lvCollations.Columns[0].Width = lvCollations.Width;

            BringToFront();

            bool bSuccess = false;
            if (_conn != null)
            {
                try
                {
                    // In LIKE, _ is a wildcard, so [_] matches a literal underscore. Only names
                    // containing _CI_, the case-insensitive collations, are listed.
                    SqlCommand cmd = new SqlCommand("SELECT name, description FROM ::fn_helpcollations() WHERE name LIKE N'%[_]CI[_]%' ORDER BY description", _conn);
                    SqlDataReader rdr = cmd.ExecuteReader();
                    if (rdr != null)
                    {
                        while (rdr.Read())
                        {
                            // The row shows the description, and Tag holds the name that Collation
                            // returns.
                            ListViewItem item = new ListViewItem(rdr.GetString(1));
                            string strValue = rdr.GetString(0);
                            item.Tag = strValue;
                            // Exact, case-sensitive comparison against the constructor's default.
                            // A default such as Latin1_General_CS_AS is never listed, because it
                            // lacks _CI_, so no row is preselected.
                            item.Selected = (strValue == _strCollation);
                            lvCollations.Items.Add(item);
                        }
                        rdr.Close();
                    }
                    // Set even when the query returns no rows; the list then stays empty and OK
                    // starts disabled.
                    bSuccess = true;
                }
                catch (Exception)
                {
                    //Failure ... go with the default
                }
            }
            //when something goes wrong ... use the default and hope for the best
            if (!bSuccess)
            {
                // Same text and name as the field initializers, so the fallback matches the
                // built-in default.
                ListViewItem item = new ListViewItem("Latin1-General, case-insensitive, accent-sensitive, kanatype-insensitive, width-insensitive for Unicode Data, SQL Server Sort Order 52 on Code Page 1252 for non-Unicode Data");
                item.Tag = "SQL_Latin1_General_CP1_CI_AS";
                item.Selected = true;
                lvCollations.Items.Add(item);
            }

            // With no preselected row, OK starts disabled until a row is picked.
            if (lvCollations.SelectedIndices.Count > 0)
            {
                btnOK.Enabled = true;
                lvCollations.EnsureVisible(lvCollations.SelectedIndices[0]);
            }
            else
                btnOK.Enabled = false;
        }

        private void lvCollations_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Keeps OK usable only while a row is selected, including when the user clears the
            // selection.
            btnOK.Enabled = (lvCollations.SelectedItems.Count > 0);
        }

        private void FormChooseSqlCollation_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Cleared first, so closing by Cancel leaves Collation null.
            _strCollation = null;

            // Under Mono the OK button's DialogResult raises Closing before its Click sets _bOK.
            if (_bOK || DialogResult == DialogResult.OK)
            {
                if (lvCollations.SelectedItems.Count > 0)
                {
                    // MultiSelect is off, so the first selected index is the only one.
                    int i = lvCollations.SelectedIndices[0];
                    _strCollation = (string)lvCollations.Items[i].Tag;
                    _strCollationDescription = lvCollations.Items[i].Text;
                }
                else
                {
                    // This runs only for OK, because a Cancel close skips this branch and leaves
                    // the cleared value.
                    MessageBox.Show(this, "Please select a database collation.", MSGBOXTITLE);
                    // Cancelling the close keeps the dialog open.
                    e.Cancel = true;
                }
            }

        }

        /// <summary>
        /// Click runs before DialogResult.OK closes the form, so Closing sees this flag.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            _bOK = true;
        }

        private void lvCollations_Resize(object sender, System.EventArgs e)
        {
            // Keeps the only column as wide as the list after the form is resized through its
            // anchors.
            lvCollations.Columns[0].Width = lvCollations.Width;
        }


    }
}
