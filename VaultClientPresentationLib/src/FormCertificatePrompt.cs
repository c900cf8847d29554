/*
 * A modal, topmost dialog that explains why a server's SSL certificate failed validation and asks
 * the user whether to accept it always, accept it once or reject it. A constructor stores the
 * policy errors, chain, URL and issuer, then calls InitializeComponent. That method lays out the
 * controls from resources and then builds the problem text from the stored fields. The caller
 * reads the choice back from GetDialogOutput as a numeric code.
 */
namespace VaultClientPresentationLib
{
	using System;
	using System.Windows.Forms;
    using System.Collections;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using VaultClientNetLib;

	public class FormCertificatePrompt : VaultClientPresentationLib.FormDialogBase_Fixed
	{
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioAcceptAlways;
        private System.Windows.Forms.RadioButton radioAcceptOnce;
        private System.Windows.Forms.RadioButton radioReject;
        private System.Windows.Forms.Button buttonOK;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its resource text is replaced by the problem list, with one line per chain status
        /// message that is not empty.
        /// </summary>
        private System.Windows.Forms.Label problemLabel;
        /// <summary>
        /// Read-only; the issuer and the host are appended to its resource text, and a null value
        /// prints as empty.
        /// </summary>
        private System.Windows.Forms.TextBox hostAndIssuerText;

        /// <summary>
        /// Keys for the Hashtables going into and out of the dialog: the Hashtable constructor
        /// reads the first four and GetDialogOutput writes Decision.
        /// </summary>
        public enum Properties
        {
            CertProblem,
            CertChain,
            RequestURI,
            Issuer,
            Decision
        };

        #region UI Properties

        /// <summary>
        /// Flags; the name-mismatch bit is reported separately, because a certificate for another
        /// name can have a clean chain.
        /// </summary>
        private SslPolicyErrors _problem;
        /// <summary>
        /// May be null, and then only the flags in _problem produce problem text.
        /// </summary>
        private X509Chain _chain;

        /// <summary>
        /// The table must hold a CertProblem entry, because a missing one unboxes null and throws.
        /// The other entries may be absent and arrive as null.
        /// </summary>
        public FormCertificatePrompt( Hashtable inputParams )
            : this((SslPolicyErrors)inputParams[Properties.CertProblem],
            (X509Chain)inputParams[Properties.CertChain],
            (String)inputParams[Properties.RequestURI],
            (String)inputParams[Properties.Issuer])
        {
        }

        private string _requestURL = string.Empty;
        private string _issuer = string.Empty;

        public FormCertificatePrompt( SslPolicyErrors sslPolicyErrors,
            X509Chain chain,
            string url, string issuer )
        {
            _problem = sslPolicyErrors;
            _chain = chain;
            _requestURL = url;
            _issuer = issuer;
            // Must run after the fields are set, because it builds the problem list and the host
            // and issuer text from them.
            InitializeComponent();
        }

        public FormCertificatePrompt()
        {
            // The fields keep their defaults here, so no problem lines are listed.
            InitializeComponent();
        }

        public override Hashtable GetDialogOutput()
        {
            Hashtable properties = new Hashtable();
            // Callers read the choice only under Properties.Decision.
            properties[Properties.Decision] = Decision;
            return properties;
        }

        /// <summary>
        /// Reject is preselected in InitializeComponent, so a user who just presses OK gets 3.
        /// </summary>
        public int Decision
        {
            get
            {
                // Decision codes are 1 for accept always, 2 for accept once and 3 for reject. 3 is
                // also returned when no button is checked.
                if (radioAcceptAlways.Checked) return 1;
                else if (radioAcceptOnce.Checked) return 2;
                else return 3;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormCertificatePrompt));
            this.label1 = new System.Windows.Forms.Label();
            this.radioAcceptAlways = new System.Windows.Forms.RadioButton();
            this.radioAcceptOnce = new System.Windows.Forms.RadioButton();
            this.radioReject = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.problemLabel = new System.Windows.Forms.Label();
            this.hostAndIssuerText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
            this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
            this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
            this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
            this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
            this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
            this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
            this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
            this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
            this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
            this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
            this.label1.Name = "label1";
            this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
            this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
            this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
            this.label1.Text = resources.GetString("label1.Text");
            this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
            this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
            // 
            // radioAcceptAlways
            // 
            this.radioAcceptAlways.AccessibleDescription = resources.GetString("radioAcceptAlways.AccessibleDescription");
            this.radioAcceptAlways.AccessibleName = resources.GetString("radioAcceptAlways.AccessibleName");
            this.radioAcceptAlways.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioAcceptAlways.Anchor")));
            this.radioAcceptAlways.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioAcceptAlways.Appearance")));
            this.radioAcceptAlways.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioAcceptAlways.BackgroundImage")));
            this.radioAcceptAlways.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptAlways.CheckAlign")));
            this.radioAcceptAlways.Checked = false;
            this.radioAcceptAlways.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioAcceptAlways.Dock")));
            this.radioAcceptAlways.Enabled = ((bool)(resources.GetObject("radioAcceptAlways.Enabled")));
            this.radioAcceptAlways.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioAcceptAlways.FlatStyle")));
            this.radioAcceptAlways.Font = ((System.Drawing.Font)(resources.GetObject("radioAcceptAlways.Font")));
            this.radioAcceptAlways.Image = ((System.Drawing.Image)(resources.GetObject("radioAcceptAlways.Image")));
            this.radioAcceptAlways.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptAlways.ImageAlign")));
            this.radioAcceptAlways.ImageIndex = ((int)(resources.GetObject("radioAcceptAlways.ImageIndex")));
            this.radioAcceptAlways.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioAcceptAlways.ImeMode")));
            this.radioAcceptAlways.Location = ((System.Drawing.Point)(resources.GetObject("radioAcceptAlways.Location")));
            this.radioAcceptAlways.Name = "radioAcceptAlways";
            this.radioAcceptAlways.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioAcceptAlways.RightToLeft")));
            this.radioAcceptAlways.Size = ((System.Drawing.Size)(resources.GetObject("radioAcceptAlways.Size")));
            this.radioAcceptAlways.TabIndex = ((int)(resources.GetObject("radioAcceptAlways.TabIndex")));
            this.radioAcceptAlways.TabStop = true;
            this.radioAcceptAlways.Text = resources.GetString("radioAcceptAlways.Text");
            this.radioAcceptAlways.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptAlways.TextAlign")));
            this.radioAcceptAlways.Visible = ((bool)(resources.GetObject("radioAcceptAlways.Visible")));
            // 
            // radioAcceptOnce
            // 
            this.radioAcceptOnce.AccessibleDescription = resources.GetString("radioAcceptOnce.AccessibleDescription");
            this.radioAcceptOnce.AccessibleName = resources.GetString("radioAcceptOnce.AccessibleName");
            this.radioAcceptOnce.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioAcceptOnce.Anchor")));
            this.radioAcceptOnce.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioAcceptOnce.Appearance")));
            this.radioAcceptOnce.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioAcceptOnce.BackgroundImage")));
            this.radioAcceptOnce.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptOnce.CheckAlign")));
            this.radioAcceptOnce.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioAcceptOnce.Dock")));
            this.radioAcceptOnce.Enabled = ((bool)(resources.GetObject("radioAcceptOnce.Enabled")));
            this.radioAcceptOnce.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioAcceptOnce.FlatStyle")));
            this.radioAcceptOnce.Font = ((System.Drawing.Font)(resources.GetObject("radioAcceptOnce.Font")));
            this.radioAcceptOnce.Image = ((System.Drawing.Image)(resources.GetObject("radioAcceptOnce.Image")));
            this.radioAcceptOnce.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptOnce.ImageAlign")));
            this.radioAcceptOnce.ImageIndex = ((int)(resources.GetObject("radioAcceptOnce.ImageIndex")));
            this.radioAcceptOnce.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioAcceptOnce.ImeMode")));
            this.radioAcceptOnce.Location = ((System.Drawing.Point)(resources.GetObject("radioAcceptOnce.Location")));
            this.radioAcceptOnce.Name = "radioAcceptOnce";
            this.radioAcceptOnce.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioAcceptOnce.RightToLeft")));
            this.radioAcceptOnce.Size = ((System.Drawing.Size)(resources.GetObject("radioAcceptOnce.Size")));
            this.radioAcceptOnce.TabIndex = ((int)(resources.GetObject("radioAcceptOnce.TabIndex")));
            this.radioAcceptOnce.Text = resources.GetString("radioAcceptOnce.Text");
            this.radioAcceptOnce.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioAcceptOnce.TextAlign")));
            this.radioAcceptOnce.Visible = ((bool)(resources.GetObject("radioAcceptOnce.Visible")));
            // 
            // radioReject
            // 
            this.radioReject.AccessibleDescription = resources.GetString("radioReject.AccessibleDescription");
            this.radioReject.AccessibleName = resources.GetString("radioReject.AccessibleName");
            this.radioReject.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioReject.Anchor")));
            this.radioReject.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioReject.Appearance")));
            this.radioReject.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioReject.BackgroundImage")));
            this.radioReject.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioReject.CheckAlign")));
            this.radioReject.Checked = true;
            this.radioReject.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioReject.Dock")));
            this.radioReject.Enabled = ((bool)(resources.GetObject("radioReject.Enabled")));
            this.radioReject.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioReject.FlatStyle")));
            this.radioReject.Font = ((System.Drawing.Font)(resources.GetObject("radioReject.Font")));
            this.radioReject.Image = ((System.Drawing.Image)(resources.GetObject("radioReject.Image")));
            this.radioReject.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioReject.ImageAlign")));
            this.radioReject.ImageIndex = ((int)(resources.GetObject("radioReject.ImageIndex")));
            this.radioReject.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioReject.ImeMode")));
            this.radioReject.Location = ((System.Drawing.Point)(resources.GetObject("radioReject.Location")));
            this.radioReject.Name = "radioReject";
            this.radioReject.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioReject.RightToLeft")));
            this.radioReject.Size = ((System.Drawing.Size)(resources.GetObject("radioReject.Size")));
            this.radioReject.TabIndex = ((int)(resources.GetObject("radioReject.TabIndex")));
            this.radioReject.Text = resources.GetString("radioReject.Text");
            this.radioReject.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioReject.TextAlign")));
            this.radioReject.Visible = ((bool)(resources.GetObject("radioReject.Visible")));
            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleDescription = resources.GetString("buttonOK.AccessibleDescription");
            this.buttonOK.AccessibleName = resources.GetString("buttonOK.AccessibleName");
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonOK.Anchor")));
            this.buttonOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonOK.BackgroundImage")));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonOK.Dock")));
            this.buttonOK.Enabled = ((bool)(resources.GetObject("buttonOK.Enabled")));
            this.buttonOK.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonOK.FlatStyle")));
            this.buttonOK.Font = ((System.Drawing.Font)(resources.GetObject("buttonOK.Font")));
            this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
            this.buttonOK.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.ImageAlign")));
            this.buttonOK.ImageIndex = ((int)(resources.GetObject("buttonOK.ImageIndex")));
            this.buttonOK.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonOK.ImeMode")));
            this.buttonOK.Location = ((System.Drawing.Point)(resources.GetObject("buttonOK.Location")));
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonOK.RightToLeft")));
            this.buttonOK.Size = ((System.Drawing.Size)(resources.GetObject("buttonOK.Size")));
            this.buttonOK.TabIndex = ((int)(resources.GetObject("buttonOK.TabIndex")));
            this.buttonOK.Text = resources.GetString("buttonOK.Text");
            this.buttonOK.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonOK.TextAlign")));
            this.buttonOK.Visible = ((bool)(resources.GetObject("buttonOK.Visible")));
            // 
            // problemLabel
            // 
            this.problemLabel.AccessibleDescription = resources.GetString("problemLabel.AccessibleDescription");
            this.problemLabel.AccessibleName = resources.GetString("problemLabel.AccessibleName");
            this.problemLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("problemLabel.Anchor")));
            this.problemLabel.AutoSize = ((bool)(resources.GetObject("problemLabel.AutoSize")));
            this.problemLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("problemLabel.Dock")));
            this.problemLabel.Enabled = ((bool)(resources.GetObject("problemLabel.Enabled")));
            this.problemLabel.Font = ((System.Drawing.Font)(resources.GetObject("problemLabel.Font")));
            this.problemLabel.Image = ((System.Drawing.Image)(resources.GetObject("problemLabel.Image")));
            this.problemLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("problemLabel.ImageAlign")));
            this.problemLabel.ImageIndex = ((int)(resources.GetObject("problemLabel.ImageIndex")));
            this.problemLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("problemLabel.ImeMode")));
            this.problemLabel.Location = ((System.Drawing.Point)(resources.GetObject("problemLabel.Location")));
            this.problemLabel.Name = "problemLabel";
            this.problemLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("problemLabel.RightToLeft")));
            this.problemLabel.Size = ((System.Drawing.Size)(resources.GetObject("problemLabel.Size")));
            this.problemLabel.TabIndex = ((int)(resources.GetObject("problemLabel.TabIndex")));
            this.problemLabel.Text = resources.GetString("problemLabel.Text");
            this.problemLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("problemLabel.TextAlign")));
            this.problemLabel.Visible = ((bool)(resources.GetObject("problemLabel.Visible")));
            // 
            // hostAndIssuerText
            // 
            this.hostAndIssuerText.AccessibleDescription = resources.GetString("hostAndIssuerText.AccessibleDescription");
            this.hostAndIssuerText.AccessibleName = resources.GetString("hostAndIssuerText.AccessibleName");
            this.hostAndIssuerText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("hostAndIssuerText.Anchor")));
            this.hostAndIssuerText.AutoSize = ((bool)(resources.GetObject("hostAndIssuerText.AutoSize")));
            this.hostAndIssuerText.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("hostAndIssuerText.BackgroundImage")));
            this.hostAndIssuerText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("hostAndIssuerText.Dock")));
            this.hostAndIssuerText.Enabled = ((bool)(resources.GetObject("hostAndIssuerText.Enabled")));
            this.hostAndIssuerText.Font = ((System.Drawing.Font)(resources.GetObject("hostAndIssuerText.Font")));
            this.hostAndIssuerText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("hostAndIssuerText.ImeMode")));
            this.hostAndIssuerText.Location = ((System.Drawing.Point)(resources.GetObject("hostAndIssuerText.Location")));
            this.hostAndIssuerText.MaxLength = ((int)(resources.GetObject("hostAndIssuerText.MaxLength")));
            this.hostAndIssuerText.Multiline = ((bool)(resources.GetObject("hostAndIssuerText.Multiline")));
            this.hostAndIssuerText.Name = "hostAndIssuerText";
            this.hostAndIssuerText.PasswordChar = ((char)(resources.GetObject("hostAndIssuerText.PasswordChar")));
            this.hostAndIssuerText.ReadOnly = true;
            this.hostAndIssuerText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("hostAndIssuerText.RightToLeft")));
            this.hostAndIssuerText.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("hostAndIssuerText.ScrollBars")));
            this.hostAndIssuerText.Size = ((System.Drawing.Size)(resources.GetObject("hostAndIssuerText.Size")));
            this.hostAndIssuerText.TabIndex = ((int)(resources.GetObject("hostAndIssuerText.TabIndex")));
            this.hostAndIssuerText.TabStop = false;
            this.hostAndIssuerText.Text = resources.GetString("hostAndIssuerText.Text");
            this.hostAndIssuerText.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("hostAndIssuerText.TextAlign")));
            this.hostAndIssuerText.Visible = ((bool)(resources.GetObject("hostAndIssuerText.Visible")));
            this.hostAndIssuerText.WordWrap = ((bool)(resources.GetObject("hostAndIssuerText.WordWrap")));
            // 
            // FormCertificatePrompt
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.hostAndIssuerText);
            this.Controls.Add(this.radioAcceptAlways);
            this.Controls.Add(this.problemLabel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radioReject);
            this.Controls.Add(this.radioAcceptOnce);
            this.Controls.Add(this.label1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "FormCertificatePrompt";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.TopMost = true;
            this.ResumeLayout(false);
            
            StringBuilder sb = new StringBuilder();
            if ( _chain != null )
            {
                foreach ( X509ChainStatus status in _chain.ChainStatus )
                {
                    string loadString = VaultConnection.GetCertificateProblemMessage( status );
                    if( loadString.Length > 0 ) sb.AppendFormat("{0}{1}",loadString,Environment.NewLine);
                }
            }
            if ( sb.Length == 0 && ( _problem & ~SslPolicyErrors.RemoteCertificateNameMismatch ) != SslPolicyErrors.None )
            {
                sb.Append( "An unknown error was encountered with the SSL Certificate." );
            }
            // a certificate for another name can have a chain without problems
            if ( ( _problem & SslPolicyErrors.RemoteCertificateNameMismatch ) != 0 )
            {
                sb.AppendFormat("{0}{1}",VaultConnection.GetCertificateProblemMessage( unchecked((int)0x800B010F) ),Environment.NewLine);
            }

            problemLabel.Text = sb.ToString();

            hostAndIssuerText.Text += string.Format("The issuer information:{0}{1}{0}{0}The host information:{0}{2}{0}{0}", System.Environment.NewLine, _issuer, _requestURL);
        }
		#endregion
	}
}
