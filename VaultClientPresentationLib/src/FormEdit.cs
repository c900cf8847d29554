/*
 * A settings dialog for choosing an editor: either the system default or a custom program path,
 * plus a show-only-with-Shift flag and a check-out flag. The Hashtable constructor seeds the
 * controls from keys of the Properties enum, and GetDialogOutput reads them back into a new
 * Hashtable under the same keys. The radio-button handler and the UseDefaultEditor setter keep the
 * path box and browse button enabled only while the custom choice is selected.
 */
namespace VaultClientPresentationLib
{
	#region Using Directives
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using System.Windows.Forms.Design;
	#endregion

    public class FormEdit : FormDialogBase_Fixed
	{
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button browsebutton;
		private System.Windows.Forms.CheckBox checkBoxOnlyShowWithShift;
		private System.Windows.Forms.TextBox textCustomPath;
		private System.Windows.Forms.RadioButton radioUseCustom;
		private System.Windows.Forms.RadioButton radioUseWinDefault;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.CheckBox checkOutFile;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Keys for both the input and output Hashtables; DisableCheckOut is only read on input and
		/// never written to the output.
		/// </summary>
		public enum Properties
		{
			UseDefaultEditor,
			CustomEditor,
			OnlyShowWithShift,
            CheckoutFile,
			DisableCheckOut
		}

		#region Private Properties

        private bool OnlyShowWithShift
		{
			get
			{
				return checkBoxOnlyShowWithShift.Checked;
			}
			set
			{
				checkBoxOnlyShowWithShift.Checked = value;
			}
		}
		/// <summary>
		/// The setter sets both radios explicitly and enables the path box and browse button only
		/// when the custom editor is chosen (value false).
		/// </summary>
		private bool UseDefaultEditor
		{
			get
			{
				return radioUseWinDefault.Checked;
			}
			set
			{
				radioUseWinDefault.Checked = value;
				radioUseCustom.Checked = !value;
				textCustomPath.Enabled = !value;
				browsebutton.Enabled = !value;
			}
		}

        #endregion

        #region Public Properties

		public bool CheckoutFile
		{
			get
			{
				return checkOutFile.Checked;
			}
			set
			{
				checkOutFile.Checked = value;
			}
        }
        public string CustomEditor
		{
			get
			{
				return textCustomPath.Text;
			}
			set
			{
				textCustomPath.Text = value;
			}
		}

        #endregion 
		#region Constructor

		/// <summary>
		/// this() runs first, so the controls exist before they are filled. Each bool key must be
		/// present: a missing key yields null, and unboxing null to bool throws.
		/// </summary>
		public FormEdit(Hashtable inputParams) : this()
		{
			UseDefaultEditor = (bool)inputParams[Properties.UseDefaultEditor];
			CustomEditor = (string)inputParams[Properties.CustomEditor];
			OnlyShowWithShift = (bool)inputParams[Properties.OnlyShowWithShift];
			CheckoutFile = (bool)inputParams[Properties.CheckoutFile];

			// Only greys out the check box; the CheckoutFile value set above stays and is still
			// returned.
			if((bool)inputParams[Properties.DisableCheckOut])
			{
				DisableCheckOut();
			}
		}

		public FormEdit()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Starts on the default editor with the custom path controls disabled.
			textCustomPath.Enabled = false;
			browsebutton.Enabled = false;
			radioUseWinDefault.Checked = true;
			radioUseCustom.Checked = false;

			// Localize strings
			this.buttonOK.Text = Resources.DialogStrings.GetString("buttonOK");
			this.buttonCancel.Text = Resources.DialogStrings.GetString("buttonCancel");
			this.buttonHelp.Text = Resources.DialogStrings.GetString("buttonHelp");
			this.browsebutton.Text = Resources.DialogStrings.GetString("FormGetLatestVersion_buttonBrowse");
			this.checkBoxOnlyShowWithShift.Text = Resources.DialogStrings.GetString("checkBoxOnlyShowWithShift");
		}
		#endregion

		/// <summary>
		/// Disables the check box but leaves its checked state unchanged.
		/// </summary>
		public void DisableCheckOut()
		{
			checkOutFile.Enabled = false;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormEdit));
			this.labelMessage = new System.Windows.Forms.Label();
			this.browsebutton = new System.Windows.Forms.Button();
			this.checkBoxOnlyShowWithShift = new System.Windows.Forms.CheckBox();
			this.textCustomPath = new System.Windows.Forms.TextBox();
			this.radioUseCustom = new System.Windows.Forms.RadioButton();
			this.radioUseWinDefault = new System.Windows.Forms.RadioButton();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkOutFile = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.AccessibleDescription = ((string)(resources.GetObject("labelMessage.AccessibleDescription")));
			this.labelMessage.AccessibleName = ((string)(resources.GetObject("labelMessage.AccessibleName")));
			this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelMessage.Anchor")));
			this.labelMessage.AutoSize = ((bool)(resources.GetObject("labelMessage.AutoSize")));
			this.labelMessage.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelMessage.Dock")));
			this.labelMessage.Enabled = ((bool)(resources.GetObject("labelMessage.Enabled")));
			this.labelMessage.Font = ((System.Drawing.Font)(resources.GetObject("labelMessage.Font")));
			this.labelMessage.Image = ((System.Drawing.Image)(resources.GetObject("labelMessage.Image")));
			this.labelMessage.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelMessage.ImageAlign")));
			this.labelMessage.ImageIndex = ((int)(resources.GetObject("labelMessage.ImageIndex")));
			this.labelMessage.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelMessage.ImeMode")));
			this.labelMessage.Location = ((System.Drawing.Point)(resources.GetObject("labelMessage.Location")));
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelMessage.RightToLeft")));
			this.labelMessage.Size = ((System.Drawing.Size)(resources.GetObject("labelMessage.Size")));
			this.labelMessage.TabIndex = ((int)(resources.GetObject("labelMessage.TabIndex")));
			this.labelMessage.Text = resources.GetString("labelMessage.Text");
			this.labelMessage.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelMessage.TextAlign")));
			this.labelMessage.Visible = ((bool)(resources.GetObject("labelMessage.Visible")));
			// 
			// browsebutton
			// 
			this.browsebutton.AccessibleDescription = ((string)(resources.GetObject("browsebutton.AccessibleDescription")));
			this.browsebutton.AccessibleName = ((string)(resources.GetObject("browsebutton.AccessibleName")));
			this.browsebutton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("browsebutton.Anchor")));
			this.browsebutton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("browsebutton.BackgroundImage")));
			this.browsebutton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("browsebutton.Dock")));
			this.browsebutton.Enabled = ((bool)(resources.GetObject("browsebutton.Enabled")));
			this.browsebutton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("browsebutton.FlatStyle")));
			this.browsebutton.Font = ((System.Drawing.Font)(resources.GetObject("browsebutton.Font")));
			this.browsebutton.Image = ((System.Drawing.Image)(resources.GetObject("browsebutton.Image")));
			this.browsebutton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("browsebutton.ImageAlign")));
			this.browsebutton.ImageIndex = ((int)(resources.GetObject("browsebutton.ImageIndex")));
			this.browsebutton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("browsebutton.ImeMode")));
			this.browsebutton.Location = ((System.Drawing.Point)(resources.GetObject("browsebutton.Location")));
			this.browsebutton.Name = "browsebutton";
			this.browsebutton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("browsebutton.RightToLeft")));
			this.browsebutton.Size = ((System.Drawing.Size)(resources.GetObject("browsebutton.Size")));
			this.browsebutton.TabIndex = ((int)(resources.GetObject("browsebutton.TabIndex")));
			this.browsebutton.Text = resources.GetString("browsebutton.Text");
			this.browsebutton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("browsebutton.TextAlign")));
			this.browsebutton.Visible = ((bool)(resources.GetObject("browsebutton.Visible")));
			this.browsebutton.Click += new System.EventHandler(this.browsebutton_Click_1);
			// 
			// checkBoxOnlyShowWithShift
			// 
			this.checkBoxOnlyShowWithShift.AccessibleDescription = ((string)(resources.GetObject("checkBoxOnlyShowWithShift.AccessibleDescription")));
			this.checkBoxOnlyShowWithShift.AccessibleName = ((string)(resources.GetObject("checkBoxOnlyShowWithShift.AccessibleName")));
			this.checkBoxOnlyShowWithShift.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxOnlyShowWithShift.Anchor")));
			this.checkBoxOnlyShowWithShift.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxOnlyShowWithShift.Appearance")));
			this.checkBoxOnlyShowWithShift.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxOnlyShowWithShift.BackgroundImage")));
			this.checkBoxOnlyShowWithShift.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOnlyShowWithShift.CheckAlign")));
			this.checkBoxOnlyShowWithShift.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxOnlyShowWithShift.Dock")));
			this.checkBoxOnlyShowWithShift.Enabled = ((bool)(resources.GetObject("checkBoxOnlyShowWithShift.Enabled")));
			this.checkBoxOnlyShowWithShift.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxOnlyShowWithShift.FlatStyle")));
			this.checkBoxOnlyShowWithShift.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxOnlyShowWithShift.Font")));
			this.checkBoxOnlyShowWithShift.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxOnlyShowWithShift.Image")));
			this.checkBoxOnlyShowWithShift.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOnlyShowWithShift.ImageAlign")));
			this.checkBoxOnlyShowWithShift.ImageIndex = ((int)(resources.GetObject("checkBoxOnlyShowWithShift.ImageIndex")));
			this.checkBoxOnlyShowWithShift.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxOnlyShowWithShift.ImeMode")));
			this.checkBoxOnlyShowWithShift.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxOnlyShowWithShift.Location")));
			this.checkBoxOnlyShowWithShift.Name = "checkBoxOnlyShowWithShift";
			this.checkBoxOnlyShowWithShift.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxOnlyShowWithShift.RightToLeft")));
			this.checkBoxOnlyShowWithShift.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxOnlyShowWithShift.Size")));
			this.checkBoxOnlyShowWithShift.TabIndex = ((int)(resources.GetObject("checkBoxOnlyShowWithShift.TabIndex")));
			this.checkBoxOnlyShowWithShift.Text = resources.GetString("checkBoxOnlyShowWithShift.Text");
			this.checkBoxOnlyShowWithShift.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOnlyShowWithShift.TextAlign")));
			this.checkBoxOnlyShowWithShift.Visible = ((bool)(resources.GetObject("checkBoxOnlyShowWithShift.Visible")));
			// 
			// textCustomPath
			// 
			this.textCustomPath.AccessibleDescription = ((string)(resources.GetObject("textCustomPath.AccessibleDescription")));
			this.textCustomPath.AccessibleName = ((string)(resources.GetObject("textCustomPath.AccessibleName")));
			this.textCustomPath.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textCustomPath.Anchor")));
			this.textCustomPath.AutoSize = ((bool)(resources.GetObject("textCustomPath.AutoSize")));
			this.textCustomPath.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textCustomPath.BackgroundImage")));
			this.textCustomPath.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textCustomPath.Dock")));
			this.textCustomPath.Enabled = ((bool)(resources.GetObject("textCustomPath.Enabled")));
			this.textCustomPath.Font = ((System.Drawing.Font)(resources.GetObject("textCustomPath.Font")));
			this.textCustomPath.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textCustomPath.ImeMode")));
			this.textCustomPath.Location = ((System.Drawing.Point)(resources.GetObject("textCustomPath.Location")));
			this.textCustomPath.MaxLength = ((int)(resources.GetObject("textCustomPath.MaxLength")));
			this.textCustomPath.Multiline = ((bool)(resources.GetObject("textCustomPath.Multiline")));
			this.textCustomPath.Name = "textCustomPath";
			this.textCustomPath.PasswordChar = ((char)(resources.GetObject("textCustomPath.PasswordChar")));
			this.textCustomPath.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textCustomPath.RightToLeft")));
			this.textCustomPath.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textCustomPath.ScrollBars")));
			this.textCustomPath.Size = ((System.Drawing.Size)(resources.GetObject("textCustomPath.Size")));
			this.textCustomPath.TabIndex = ((int)(resources.GetObject("textCustomPath.TabIndex")));
			this.textCustomPath.Text = resources.GetString("textCustomPath.Text");
			this.textCustomPath.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textCustomPath.TextAlign")));
			this.textCustomPath.Visible = ((bool)(resources.GetObject("textCustomPath.Visible")));
			this.textCustomPath.WordWrap = ((bool)(resources.GetObject("textCustomPath.WordWrap")));
			// 
			// radioUseCustom
			// 
			this.radioUseCustom.AccessibleDescription = ((string)(resources.GetObject("radioUseCustom.AccessibleDescription")));
			this.radioUseCustom.AccessibleName = ((string)(resources.GetObject("radioUseCustom.AccessibleName")));
			this.radioUseCustom.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioUseCustom.Anchor")));
			this.radioUseCustom.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioUseCustom.Appearance")));
			this.radioUseCustom.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioUseCustom.BackgroundImage")));
			this.radioUseCustom.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseCustom.CheckAlign")));
			this.radioUseCustom.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioUseCustom.Dock")));
			this.radioUseCustom.Enabled = ((bool)(resources.GetObject("radioUseCustom.Enabled")));
			this.radioUseCustom.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioUseCustom.FlatStyle")));
			this.radioUseCustom.Font = ((System.Drawing.Font)(resources.GetObject("radioUseCustom.Font")));
			this.radioUseCustom.Image = ((System.Drawing.Image)(resources.GetObject("radioUseCustom.Image")));
			this.radioUseCustom.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseCustom.ImageAlign")));
			this.radioUseCustom.ImageIndex = ((int)(resources.GetObject("radioUseCustom.ImageIndex")));
			this.radioUseCustom.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioUseCustom.ImeMode")));
			this.radioUseCustom.Location = ((System.Drawing.Point)(resources.GetObject("radioUseCustom.Location")));
			this.radioUseCustom.Name = "radioUseCustom";
			this.radioUseCustom.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioUseCustom.RightToLeft")));
			this.radioUseCustom.Size = ((System.Drawing.Size)(resources.GetObject("radioUseCustom.Size")));
			this.radioUseCustom.TabIndex = ((int)(resources.GetObject("radioUseCustom.TabIndex")));
			this.radioUseCustom.Text = resources.GetString("radioUseCustom.Text");
			this.radioUseCustom.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseCustom.TextAlign")));
			this.radioUseCustom.Visible = ((bool)(resources.GetObject("radioUseCustom.Visible")));
			// 
			// radioUseWinDefault
			// 
			this.radioUseWinDefault.AccessibleDescription = ((string)(resources.GetObject("radioUseWinDefault.AccessibleDescription")));
			this.radioUseWinDefault.AccessibleName = ((string)(resources.GetObject("radioUseWinDefault.AccessibleName")));
			this.radioUseWinDefault.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioUseWinDefault.Anchor")));
			this.radioUseWinDefault.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioUseWinDefault.Appearance")));
			this.radioUseWinDefault.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioUseWinDefault.BackgroundImage")));
			this.radioUseWinDefault.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseWinDefault.CheckAlign")));
			this.radioUseWinDefault.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioUseWinDefault.Dock")));
			this.radioUseWinDefault.Enabled = ((bool)(resources.GetObject("radioUseWinDefault.Enabled")));
			this.radioUseWinDefault.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioUseWinDefault.FlatStyle")));
			this.radioUseWinDefault.Font = ((System.Drawing.Font)(resources.GetObject("radioUseWinDefault.Font")));
			this.radioUseWinDefault.Image = ((System.Drawing.Image)(resources.GetObject("radioUseWinDefault.Image")));
			this.radioUseWinDefault.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseWinDefault.ImageAlign")));
			this.radioUseWinDefault.ImageIndex = ((int)(resources.GetObject("radioUseWinDefault.ImageIndex")));
			this.radioUseWinDefault.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioUseWinDefault.ImeMode")));
			this.radioUseWinDefault.Location = ((System.Drawing.Point)(resources.GetObject("radioUseWinDefault.Location")));
			this.radioUseWinDefault.Name = "radioUseWinDefault";
			this.radioUseWinDefault.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioUseWinDefault.RightToLeft")));
			this.radioUseWinDefault.Size = ((System.Drawing.Size)(resources.GetObject("radioUseWinDefault.Size")));
			this.radioUseWinDefault.TabIndex = ((int)(resources.GetObject("radioUseWinDefault.TabIndex")));
			this.radioUseWinDefault.Text = resources.GetString("radioUseWinDefault.Text");
			this.radioUseWinDefault.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioUseWinDefault.TextAlign")));
			this.radioUseWinDefault.Visible = ((bool)(resources.GetObject("radioUseWinDefault.Visible")));
			this.radioUseWinDefault.CheckedChanged += new System.EventHandler(this.radioUseWinDefault_CheckedChanged);
			// 
			// buttonHelp
			// 
			this.buttonHelp.AccessibleDescription = ((string)(resources.GetObject("buttonHelp.AccessibleDescription")));
			this.buttonHelp.AccessibleName = ((string)(resources.GetObject("buttonHelp.AccessibleName")));
			this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonHelp.Anchor")));
			this.buttonHelp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonHelp.BackgroundImage")));
			this.buttonHelp.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonHelp.Dock")));
			this.buttonHelp.Enabled = ((bool)(resources.GetObject("buttonHelp.Enabled")));
			this.buttonHelp.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonHelp.FlatStyle")));
			this.buttonHelp.Font = ((System.Drawing.Font)(resources.GetObject("buttonHelp.Font")));
			this.buttonHelp.Image = ((System.Drawing.Image)(resources.GetObject("buttonHelp.Image")));
			this.buttonHelp.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHelp.ImageAlign")));
			this.buttonHelp.ImageIndex = ((int)(resources.GetObject("buttonHelp.ImageIndex")));
			this.buttonHelp.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonHelp.ImeMode")));
			this.buttonHelp.Location = ((System.Drawing.Point)(resources.GetObject("buttonHelp.Location")));
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonHelp.RightToLeft")));
			this.buttonHelp.Size = ((System.Drawing.Size)(resources.GetObject("buttonHelp.Size")));
			this.buttonHelp.TabIndex = ((int)(resources.GetObject("buttonHelp.TabIndex")));
			this.buttonHelp.Text = resources.GetString("buttonHelp.Text");
			this.buttonHelp.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHelp.TextAlign")));
			this.buttonHelp.Visible = ((bool)(resources.GetObject("buttonHelp.Visible")));
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AccessibleDescription = ((string)(resources.GetObject("buttonCancel.AccessibleDescription")));
			this.buttonCancel.AccessibleName = ((string)(resources.GetObject("buttonCancel.AccessibleName")));
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonCancel.Anchor")));
			this.buttonCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonCancel.BackgroundImage")));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonCancel.Dock")));
			this.buttonCancel.Enabled = ((bool)(resources.GetObject("buttonCancel.Enabled")));
			this.buttonCancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonCancel.FlatStyle")));
			this.buttonCancel.Font = ((System.Drawing.Font)(resources.GetObject("buttonCancel.Font")));
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.ImageAlign")));
			this.buttonCancel.ImageIndex = ((int)(resources.GetObject("buttonCancel.ImageIndex")));
			this.buttonCancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonCancel.ImeMode")));
			this.buttonCancel.Location = ((System.Drawing.Point)(resources.GetObject("buttonCancel.Location")));
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonCancel.RightToLeft")));
			this.buttonCancel.Size = ((System.Drawing.Size)(resources.GetObject("buttonCancel.Size")));
			this.buttonCancel.TabIndex = ((int)(resources.GetObject("buttonCancel.TabIndex")));
			this.buttonCancel.Text = resources.GetString("buttonCancel.Text");
			this.buttonCancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonCancel.TextAlign")));
			this.buttonCancel.Visible = ((bool)(resources.GetObject("buttonCancel.Visible")));
			// 
			// buttonOK
			// 
			this.buttonOK.AccessibleDescription = ((string)(resources.GetObject("buttonOK.AccessibleDescription")));
			this.buttonOK.AccessibleName = ((string)(resources.GetObject("buttonOK.AccessibleName")));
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
			// checkOutFile
			// 
			this.checkOutFile.AccessibleDescription = ((string)(resources.GetObject("checkOutFile.AccessibleDescription")));
			this.checkOutFile.AccessibleName = ((string)(resources.GetObject("checkOutFile.AccessibleName")));
			this.checkOutFile.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkOutFile.Anchor")));
			this.checkOutFile.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkOutFile.Appearance")));
			this.checkOutFile.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkOutFile.BackgroundImage")));
			this.checkOutFile.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkOutFile.CheckAlign")));
			this.checkOutFile.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkOutFile.Dock")));
			this.checkOutFile.Enabled = ((bool)(resources.GetObject("checkOutFile.Enabled")));
			this.checkOutFile.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkOutFile.FlatStyle")));
			this.checkOutFile.Font = ((System.Drawing.Font)(resources.GetObject("checkOutFile.Font")));
			this.checkOutFile.Image = ((System.Drawing.Image)(resources.GetObject("checkOutFile.Image")));
			this.checkOutFile.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkOutFile.ImageAlign")));
			this.checkOutFile.ImageIndex = ((int)(resources.GetObject("checkOutFile.ImageIndex")));
			this.checkOutFile.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkOutFile.ImeMode")));
			this.checkOutFile.Location = ((System.Drawing.Point)(resources.GetObject("checkOutFile.Location")));
			this.checkOutFile.Name = "checkOutFile";
			this.checkOutFile.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkOutFile.RightToLeft")));
			this.checkOutFile.Size = ((System.Drawing.Size)(resources.GetObject("checkOutFile.Size")));
			this.checkOutFile.TabIndex = ((int)(resources.GetObject("checkOutFile.TabIndex")));
			this.checkOutFile.Text = resources.GetString("checkOutFile.Text");
			this.checkOutFile.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkOutFile.TextAlign")));
			this.checkOutFile.Visible = ((bool)(resources.GetObject("checkOutFile.Visible")));
			// 
			// FormEdit
			// 
			this.AcceptButton = this.buttonOK;
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.buttonCancel;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.checkOutFile);
			this.Controls.Add(this.browsebutton);
			this.Controls.Add(this.checkBoxOnlyShowWithShift);
			this.Controls.Add(this.textCustomPath);
			this.Controls.Add(this.radioUseCustom);
			this.Controls.Add(this.radioUseWinDefault);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelMessage);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "FormEdit";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Wired only to radioUseWinDefault, yet it tests radioUseCustom, relying on the two
		/// grouped radios flipping together.
		/// </summary>
		private void radioUseWinDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			if(radioUseCustom.Checked)
			{
				textCustomPath.Enabled = true;
				browsebutton.Enabled = true;
			}
			else
			{
				textCustomPath.Enabled = false;
				browsebutton.Enabled = false;
			}
		}

		private void browsebutton_Click_1(object sender, System.EventArgs e)
		{
			OpenFileDialog openfiledialog = new OpenFileDialog();
			// Keeps the first three characters of the system directory, e.g. "C:\Windows\system32"
			// becomes "C:\".
			openfiledialog.InitialDirectory = System.Environment.SystemDirectory.Substring(0, 3);
			openfiledialog.Title = Resources.DialogStrings.GetString("FormEdit_Browse_Title");
			openfiledialog.Filter = Resources.DialogStrings.GetString("FormView_Browse_Types");
			openfiledialog.FilterIndex = 1;
			openfiledialog.RestoreDirectory = true;

			// A cancelled dialog or an empty file name leaves the current path unchanged.
			if (openfiledialog.ShowDialog () == DialogResult.OK && openfiledialog.FileName != null && openfiledialog.FileName.Length > 0)
			{
				textCustomPath.Text = openfiledialog.FileName;
			}
			openfiledialog.Dispose();
		}

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            HelpManager.VaultShowHelp(this, HelpButtonID.Edit);
        }

		#region Public Methods
		/// <summary>
		/// The output has no DisableCheckOut key, so passing it straight to the Hashtable
		/// constructor would throw at that cast.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable hash = new Hashtable();
			hash[Properties.UseDefaultEditor] = UseDefaultEditor;
			hash[Properties.CheckoutFile] = CheckoutFile;
			hash[Properties.CustomEditor] = CustomEditor;
			hash[Properties.OnlyShowWithShift] = OnlyShowWithShift;
			return hash;
		}
		#endregion
	}
}
