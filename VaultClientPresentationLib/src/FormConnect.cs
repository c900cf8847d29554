/*
 * Shows a login dialog that collects a server, user name, password, SSL choice, saved profile and
 * automatic-login choice, then hands them back in a Hashtable. The Hashtable constructor fills the
 * boxes, then selects a profile, whose handler copies that profile's stored values into the boxes.
 * Edits to the boxes can drop the profile selection, and after each change the handlers rerun
 * CheckCheckBoxes and CheckButtons to gate automatic login and the OK button. MakeURL and SetURL
 * convert between a full URL and the server text plus SSL box, adding or stripping the service
 * string. The _UpdatingProfile flag is the shared state that keeps a profile load from being
 * undone by the edit handlers it triggers.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Most of the dialog's state lives in the controls; the fields hold the mode flags, the
	/// service string used to build URLs, the client instance used to load profiles, and the guard
	/// flag set during a profile load.
	/// </summary>
	public class FormConnect : VaultClientPresentationLib.FormDialogBase_Fixed
	{
		#region Controls
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label labelUsername;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.CheckBox checkBoxUseSSL;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.TextBox textBoxServer;
        private System.Windows.Forms.CheckBox checkBoxAutomaticLogin;
        /// <summary>
        /// Set only by SetAdminSettings and never reset once true; while set, CheckCheckBoxes
        /// empties and disables the profile list and the help button opens the admin topic.
        /// </summary>
        private bool _bIsAdminLogin = false;
        /// <summary>
        /// While true, CheckCheckBoxes keeps automatic login unchecked and disabled even for a
        /// profile that remembers its password.
        /// </summary>
        private bool _bIsIDE = false;
        
        private bool _activated = false;
        private System.Windows.Forms.ComboBox comboBoxProfiles;
        private System.Windows.Forms.Button buttonEditProfiles;
        private System.Windows.Forms.GroupBox groupBoxSelectProfile;
        private System.Windows.Forms.GroupBox groupBoxLoginInformation;
        /// <summary>
        /// MakeURL appends this path when the server text has no '/', and SetURL compares it with a
        /// parsed URL's path; null turns both of these off.
        /// </summary>
        private string _serviceString = null;
        /// <summary>
        /// The form only passes this on, to LoginProfiles and to the profile editor.
        /// </summary>
        private VaultClientOperationsLib.ClientInstance _ci = null;
        /// <summary>
        /// Replaced on each RefreshProfileList; every lookup of the selected profile by name goes
        /// through it.
        /// </summary>
        private VaultClientOperationsLib.LoginProfiles _Profiles = null;
        /// <summary>
        /// True only while comboBoxProfiles_SelectedIndexChanged writes a profile's values into the
        /// boxes.
        /// </summary>
        private bool _UpdatingProfile = false;

        #endregion Controls
		#region Enum
		/// <summary>
		/// These are keys for the input and output Hashtables. ServiceString, ClientInstance,
		/// StartPosition, IsAdminLogin and IsIDE are only read on input; Password,
		/// ExactServerString and UseSSL are only written on output.
		/// </summary>
		public enum Properties 
		{
			ServiceString,
			ClientInstance,
			/// <summary>
			/// On output this is the selected name, or an empty string when nothing is selected.
			/// </summary>
			Profile,
			/// <summary>
			/// On input it is split by SetURL into the server and SSL boxes; on output it is
			/// rebuilt by MakeURL, so its case, port and path may differ from what was passed in.
			/// </summary>
			URL,
			Username,
			StartPosition,
			AutomaticLogin,
			IsAdminLogin,
			IsIDE,
            Password,
            ExactServerString,
            UseSSL
		}
		#endregion Enum

		/// <summary>
		/// A missing ServiceString or ClientInstance passes null to the chained constructor; a
		/// missing Username or URL passes null to the property setters.
		/// </summary>
		public FormConnect( Hashtable inputParams )
            : this( (string)inputParams[(object)Properties.ServiceString], (VaultClientOperationsLib.ClientInstance)inputParams[(object)Properties.ClientInstance] )
		{
            // The table must hold a bool under AutomaticLogin, because unboxing a missing entry
            // throws. StartPosition, IsAdminLogin and IsIDE are optional.
            this.Username = (string)inputParams[Properties.Username];
            // URL is set after the chained constructor so that _serviceString is already in place
            // for SetURL.
            this.URL = (string)inputParams[Properties.URL];
            this.AutomaticLogin = (bool)inputParams[Properties.AutomaticLogin];
            // Selecting the profile last lets its stored user, password and server overwrite the
            // values set above.
            this.Profile = (string)inputParams[(object)Properties.Profile];

            // A missing entry keeps the start position loaded by InitializeComponent.
            if(inputParams[(object)Properties.StartPosition] != null)
            {
                this.StartPosition = (FormStartPosition)inputParams[Properties.StartPosition];
            }
            if(inputParams[(object)Properties.IsAdminLogin] != null)
            {
                // Setting this before the form is shown disables automatic login at once; the
                // Activated handler then empties the profile list through CheckCheckBoxes.
                this.IsAdminLogin = (bool)inputParams[Properties.IsAdminLogin];
            }
            if(inputParams[(object)Properties.IsIDE] != null)
            {
                // True also hides the automatic-login box immediately.
                this.IsIDE = (bool)inputParams[Properties.IsIDE];
            }
		}

		/// <summary>
		/// Stores the service string and client instance before InitializeComponent, localizes the
		/// visible text, and loads profile names. No profile is selected when it returns.
		/// </summary>
		public FormConnect( string serviceString, VaultClientOperationsLib.ClientInstance ci )
		{
            _serviceString = serviceString;
            _ci = ci;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Clears any text the designer resources put into the boxes.
			this.textBoxUsername.Text = string.Empty;
            // If clearing changes any text, the TextChanged handlers run here, before
            // RefreshProfileList has set _Profiles. They do not touch it, because with an empty
            // list the selected index is -1.
            this.textBoxPassword.Text = string.Empty;
            this.textBoxServer.Text = string.Empty;

            // These localized strings replace the text InitializeComponent loaded from the form's
            // resources.
            this.labelUsername.Text = @Resources.DialogStrings.GetString("FormConnect_labelUsername");
            this.labelPassword.Text = @Resources.DialogStrings.GetString("FormConnect_labelPassword");
            this.labelServer.Text = @Resources.DialogStrings.GetString("FormConnect_labelServer");

            this.buttonOK.Text = @Resources.DialogStrings.GetString("buttonOK");
            this.buttonCancel.Text = @Resources.DialogStrings.GetString("buttonCancel");
            this.buttonHelp.Text = @Resources.DialogStrings.GetString("buttonHelp");
            this.buttonEditProfiles.Text = @Resources.DialogStrings.GetString("FormConnect_buttonEditProfiles");

            this.checkBoxUseSSL.Text = @Resources.DialogStrings.GetString("FormConnect_checkBoxUseSSL");
            this.checkBoxAutomaticLogin.Text = @Resources.DialogStrings.GetString("FormConnect_checkBoxAutomaticLogin");

            this.groupBoxSelectProfile.Text = @Resources.DialogStrings.GetString("FormConnect_groupBoxSelectProfile");
            this.groupBoxLoginInformation.Text = @Resources.DialogStrings.GetString("FormConnect_groupBoxLoginInformation");

            // This needs _ci set and the combo box created by InitializeComponent.
            RefreshProfileList();
            BrandingHelpers.BrandForm( this );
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
            base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormConnect));
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelServer = new System.Windows.Forms.Label();
            this.textBoxServer = new System.Windows.Forms.TextBox();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.labelUsername = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.checkBoxAutomaticLogin = new System.Windows.Forms.CheckBox();
            this.checkBoxUseSSL = new System.Windows.Forms.CheckBox();
            this.groupBoxLoginInformation = new System.Windows.Forms.GroupBox();
            this.groupBoxSelectProfile = new System.Windows.Forms.GroupBox();
            this.buttonEditProfiles = new System.Windows.Forms.Button();
            this.comboBoxProfiles = new System.Windows.Forms.ComboBox();
            this.groupBoxLoginInformation.SuspendLayout();
            this.groupBoxSelectProfile.SuspendLayout();
            this.SuspendLayout();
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
            // labelServer
            // 
            this.labelServer.AccessibleDescription = ((string)(resources.GetObject("labelServer.AccessibleDescription")));
            this.labelServer.AccessibleName = ((string)(resources.GetObject("labelServer.AccessibleName")));
            this.labelServer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelServer.Anchor")));
            this.labelServer.AutoSize = ((bool)(resources.GetObject("labelServer.AutoSize")));
            this.labelServer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelServer.Dock")));
            this.labelServer.Enabled = ((bool)(resources.GetObject("labelServer.Enabled")));
            this.labelServer.Font = ((System.Drawing.Font)(resources.GetObject("labelServer.Font")));
            this.labelServer.Image = ((System.Drawing.Image)(resources.GetObject("labelServer.Image")));
            this.labelServer.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelServer.ImageAlign")));
            this.labelServer.ImageIndex = ((int)(resources.GetObject("labelServer.ImageIndex")));
            this.labelServer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelServer.ImeMode")));
            this.labelServer.Location = ((System.Drawing.Point)(resources.GetObject("labelServer.Location")));
            this.labelServer.Name = "labelServer";
            this.labelServer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelServer.RightToLeft")));
            this.labelServer.Size = ((System.Drawing.Size)(resources.GetObject("labelServer.Size")));
            this.labelServer.TabIndex = ((int)(resources.GetObject("labelServer.TabIndex")));
            this.labelServer.Text = resources.GetString("labelServer.Text");
            this.labelServer.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelServer.TextAlign")));
            this.labelServer.Visible = ((bool)(resources.GetObject("labelServer.Visible")));
            // 
            // textBoxServer
            // 
            this.textBoxServer.AccessibleDescription = ((string)(resources.GetObject("textBoxServer.AccessibleDescription")));
            this.textBoxServer.AccessibleName = ((string)(resources.GetObject("textBoxServer.AccessibleName")));
            this.textBoxServer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxServer.Anchor")));
            this.textBoxServer.AutoSize = ((bool)(resources.GetObject("textBoxServer.AutoSize")));
            this.textBoxServer.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxServer.BackgroundImage")));
            this.textBoxServer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxServer.Dock")));
            this.textBoxServer.Enabled = ((bool)(resources.GetObject("textBoxServer.Enabled")));
            this.textBoxServer.Font = ((System.Drawing.Font)(resources.GetObject("textBoxServer.Font")));
            this.textBoxServer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxServer.ImeMode")));
            this.textBoxServer.Location = ((System.Drawing.Point)(resources.GetObject("textBoxServer.Location")));
            this.textBoxServer.MaxLength = ((int)(resources.GetObject("textBoxServer.MaxLength")));
            this.textBoxServer.Multiline = ((bool)(resources.GetObject("textBoxServer.Multiline")));
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.PasswordChar = ((char)(resources.GetObject("textBoxServer.PasswordChar")));
            this.textBoxServer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxServer.RightToLeft")));
            this.textBoxServer.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxServer.ScrollBars")));
            this.textBoxServer.Size = ((System.Drawing.Size)(resources.GetObject("textBoxServer.Size")));
            this.textBoxServer.TabIndex = ((int)(resources.GetObject("textBoxServer.TabIndex")));
            this.textBoxServer.Text = resources.GetString("textBoxServer.Text");
            this.textBoxServer.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxServer.TextAlign")));
            this.textBoxServer.Visible = ((bool)(resources.GetObject("textBoxServer.Visible")));
            this.textBoxServer.WordWrap = ((bool)(resources.GetObject("textBoxServer.WordWrap")));
            this.textBoxServer.TextChanged += new System.EventHandler(this.textBoxServer_TextChanged);
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.AccessibleDescription = ((string)(resources.GetObject("textBoxUsername.AccessibleDescription")));
            this.textBoxUsername.AccessibleName = ((string)(resources.GetObject("textBoxUsername.AccessibleName")));
            this.textBoxUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxUsername.Anchor")));
            this.textBoxUsername.AutoSize = ((bool)(resources.GetObject("textBoxUsername.AutoSize")));
            this.textBoxUsername.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxUsername.BackgroundImage")));
            this.textBoxUsername.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxUsername.Dock")));
            this.textBoxUsername.Enabled = ((bool)(resources.GetObject("textBoxUsername.Enabled")));
            this.textBoxUsername.Font = ((System.Drawing.Font)(resources.GetObject("textBoxUsername.Font")));
            this.textBoxUsername.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxUsername.ImeMode")));
            this.textBoxUsername.Location = ((System.Drawing.Point)(resources.GetObject("textBoxUsername.Location")));
            this.textBoxUsername.MaxLength = ((int)(resources.GetObject("textBoxUsername.MaxLength")));
            this.textBoxUsername.Multiline = ((bool)(resources.GetObject("textBoxUsername.Multiline")));
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.PasswordChar = ((char)(resources.GetObject("textBoxUsername.PasswordChar")));
            this.textBoxUsername.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxUsername.RightToLeft")));
            this.textBoxUsername.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxUsername.ScrollBars")));
            this.textBoxUsername.Size = ((System.Drawing.Size)(resources.GetObject("textBoxUsername.Size")));
            this.textBoxUsername.TabIndex = ((int)(resources.GetObject("textBoxUsername.TabIndex")));
            this.textBoxUsername.Text = resources.GetString("textBoxUsername.Text");
            this.textBoxUsername.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxUsername.TextAlign")));
            this.textBoxUsername.Visible = ((bool)(resources.GetObject("textBoxUsername.Visible")));
            this.textBoxUsername.WordWrap = ((bool)(resources.GetObject("textBoxUsername.WordWrap")));
            this.textBoxUsername.TextChanged += new System.EventHandler(this.textBoxUsername_TextChanged);
            // 
            // labelUsername
            // 
            this.labelUsername.AccessibleDescription = ((string)(resources.GetObject("labelUsername.AccessibleDescription")));
            this.labelUsername.AccessibleName = ((string)(resources.GetObject("labelUsername.AccessibleName")));
            this.labelUsername.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelUsername.Anchor")));
            this.labelUsername.AutoSize = ((bool)(resources.GetObject("labelUsername.AutoSize")));
            this.labelUsername.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelUsername.Dock")));
            this.labelUsername.Enabled = ((bool)(resources.GetObject("labelUsername.Enabled")));
            this.labelUsername.Font = ((System.Drawing.Font)(resources.GetObject("labelUsername.Font")));
            this.labelUsername.Image = ((System.Drawing.Image)(resources.GetObject("labelUsername.Image")));
            this.labelUsername.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelUsername.ImageAlign")));
            this.labelUsername.ImageIndex = ((int)(resources.GetObject("labelUsername.ImageIndex")));
            this.labelUsername.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelUsername.ImeMode")));
            this.labelUsername.Location = ((System.Drawing.Point)(resources.GetObject("labelUsername.Location")));
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelUsername.RightToLeft")));
            this.labelUsername.Size = ((System.Drawing.Size)(resources.GetObject("labelUsername.Size")));
            this.labelUsername.TabIndex = ((int)(resources.GetObject("labelUsername.TabIndex")));
            this.labelUsername.Text = resources.GetString("labelUsername.Text");
            this.labelUsername.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelUsername.TextAlign")));
            this.labelUsername.Visible = ((bool)(resources.GetObject("labelUsername.Visible")));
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
            // labelPassword
            // 
            this.labelPassword.AccessibleDescription = ((string)(resources.GetObject("labelPassword.AccessibleDescription")));
            this.labelPassword.AccessibleName = ((string)(resources.GetObject("labelPassword.AccessibleName")));
            this.labelPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelPassword.Anchor")));
            this.labelPassword.AutoSize = ((bool)(resources.GetObject("labelPassword.AutoSize")));
            this.labelPassword.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelPassword.Dock")));
            this.labelPassword.Enabled = ((bool)(resources.GetObject("labelPassword.Enabled")));
            this.labelPassword.Font = ((System.Drawing.Font)(resources.GetObject("labelPassword.Font")));
            this.labelPassword.Image = ((System.Drawing.Image)(resources.GetObject("labelPassword.Image")));
            this.labelPassword.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelPassword.ImageAlign")));
            this.labelPassword.ImageIndex = ((int)(resources.GetObject("labelPassword.ImageIndex")));
            this.labelPassword.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelPassword.ImeMode")));
            this.labelPassword.Location = ((System.Drawing.Point)(resources.GetObject("labelPassword.Location")));
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelPassword.RightToLeft")));
            this.labelPassword.Size = ((System.Drawing.Size)(resources.GetObject("labelPassword.Size")));
            this.labelPassword.TabIndex = ((int)(resources.GetObject("labelPassword.TabIndex")));
            this.labelPassword.Text = resources.GetString("labelPassword.Text");
            this.labelPassword.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelPassword.TextAlign")));
            this.labelPassword.Visible = ((bool)(resources.GetObject("labelPassword.Visible")));
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.AccessibleDescription = ((string)(resources.GetObject("textBoxPassword.AccessibleDescription")));
            this.textBoxPassword.AccessibleName = ((string)(resources.GetObject("textBoxPassword.AccessibleName")));
            this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxPassword.Anchor")));
            this.textBoxPassword.AutoSize = ((bool)(resources.GetObject("textBoxPassword.AutoSize")));
            this.textBoxPassword.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxPassword.BackgroundImage")));
            this.textBoxPassword.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxPassword.Dock")));
            this.textBoxPassword.Enabled = ((bool)(resources.GetObject("textBoxPassword.Enabled")));
            this.textBoxPassword.Font = ((System.Drawing.Font)(resources.GetObject("textBoxPassword.Font")));
            this.textBoxPassword.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxPassword.ImeMode")));
            this.textBoxPassword.Location = ((System.Drawing.Point)(resources.GetObject("textBoxPassword.Location")));
            this.textBoxPassword.MaxLength = ((int)(resources.GetObject("textBoxPassword.MaxLength")));
            this.textBoxPassword.Multiline = ((bool)(resources.GetObject("textBoxPassword.Multiline")));
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = ((char)(resources.GetObject("textBoxPassword.PasswordChar")));
            this.textBoxPassword.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxPassword.RightToLeft")));
            this.textBoxPassword.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxPassword.ScrollBars")));
            this.textBoxPassword.Size = ((System.Drawing.Size)(resources.GetObject("textBoxPassword.Size")));
            this.textBoxPassword.TabIndex = ((int)(resources.GetObject("textBoxPassword.TabIndex")));
            this.textBoxPassword.Text = resources.GetString("textBoxPassword.Text");
            this.textBoxPassword.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxPassword.TextAlign")));
            this.textBoxPassword.Visible = ((bool)(resources.GetObject("textBoxPassword.Visible")));
            this.textBoxPassword.WordWrap = ((bool)(resources.GetObject("textBoxPassword.WordWrap")));
            this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
            // 
            // checkBoxAutomaticLogin
            // 
            this.checkBoxAutomaticLogin.AccessibleDescription = ((string)(resources.GetObject("checkBoxAutomaticLogin.AccessibleDescription")));
            this.checkBoxAutomaticLogin.AccessibleName = ((string)(resources.GetObject("checkBoxAutomaticLogin.AccessibleName")));
            this.checkBoxAutomaticLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxAutomaticLogin.Anchor")));
            this.checkBoxAutomaticLogin.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxAutomaticLogin.Appearance")));
            this.checkBoxAutomaticLogin.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxAutomaticLogin.BackgroundImage")));
            this.checkBoxAutomaticLogin.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAutomaticLogin.CheckAlign")));
            this.checkBoxAutomaticLogin.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxAutomaticLogin.Dock")));
            this.checkBoxAutomaticLogin.Enabled = ((bool)(resources.GetObject("checkBoxAutomaticLogin.Enabled")));
            this.checkBoxAutomaticLogin.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxAutomaticLogin.FlatStyle")));
            this.checkBoxAutomaticLogin.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxAutomaticLogin.Font")));
            this.checkBoxAutomaticLogin.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxAutomaticLogin.Image")));
            this.checkBoxAutomaticLogin.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAutomaticLogin.ImageAlign")));
            this.checkBoxAutomaticLogin.ImageIndex = ((int)(resources.GetObject("checkBoxAutomaticLogin.ImageIndex")));
            this.checkBoxAutomaticLogin.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxAutomaticLogin.ImeMode")));
            this.checkBoxAutomaticLogin.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxAutomaticLogin.Location")));
            this.checkBoxAutomaticLogin.Name = "checkBoxAutomaticLogin";
            this.checkBoxAutomaticLogin.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxAutomaticLogin.RightToLeft")));
            this.checkBoxAutomaticLogin.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxAutomaticLogin.Size")));
            this.checkBoxAutomaticLogin.TabIndex = ((int)(resources.GetObject("checkBoxAutomaticLogin.TabIndex")));
            this.checkBoxAutomaticLogin.Text = resources.GetString("checkBoxAutomaticLogin.Text");
            this.checkBoxAutomaticLogin.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAutomaticLogin.TextAlign")));
            this.checkBoxAutomaticLogin.Visible = ((bool)(resources.GetObject("checkBoxAutomaticLogin.Visible")));
            // 
            // checkBoxUseSSL
            // 
            this.checkBoxUseSSL.AccessibleDescription = ((string)(resources.GetObject("checkBoxUseSSL.AccessibleDescription")));
            this.checkBoxUseSSL.AccessibleName = ((string)(resources.GetObject("checkBoxUseSSL.AccessibleName")));
            this.checkBoxUseSSL.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxUseSSL.Anchor")));
            this.checkBoxUseSSL.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxUseSSL.Appearance")));
            this.checkBoxUseSSL.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxUseSSL.BackgroundImage")));
            this.checkBoxUseSSL.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUseSSL.CheckAlign")));
            this.checkBoxUseSSL.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxUseSSL.Dock")));
            this.checkBoxUseSSL.Enabled = ((bool)(resources.GetObject("checkBoxUseSSL.Enabled")));
            this.checkBoxUseSSL.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxUseSSL.FlatStyle")));
            this.checkBoxUseSSL.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxUseSSL.Font")));
            this.checkBoxUseSSL.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxUseSSL.Image")));
            this.checkBoxUseSSL.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUseSSL.ImageAlign")));
            this.checkBoxUseSSL.ImageIndex = ((int)(resources.GetObject("checkBoxUseSSL.ImageIndex")));
            this.checkBoxUseSSL.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxUseSSL.ImeMode")));
            this.checkBoxUseSSL.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxUseSSL.Location")));
            this.checkBoxUseSSL.Name = "checkBoxUseSSL";
            this.checkBoxUseSSL.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxUseSSL.RightToLeft")));
            this.checkBoxUseSSL.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxUseSSL.Size")));
            this.checkBoxUseSSL.TabIndex = ((int)(resources.GetObject("checkBoxUseSSL.TabIndex")));
            this.checkBoxUseSSL.Text = resources.GetString("checkBoxUseSSL.Text");
            this.checkBoxUseSSL.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxUseSSL.TextAlign")));
            this.checkBoxUseSSL.Visible = ((bool)(resources.GetObject("checkBoxUseSSL.Visible")));
            this.checkBoxUseSSL.CheckedChanged += new System.EventHandler(this.checkBoxUseSSL_CheckedChanged);
            // 
            // groupBoxLoginInformation
            // 
            this.groupBoxLoginInformation.AccessibleDescription = ((string)(resources.GetObject("groupBoxLoginInformation.AccessibleDescription")));
            this.groupBoxLoginInformation.AccessibleName = ((string)(resources.GetObject("groupBoxLoginInformation.AccessibleName")));
            this.groupBoxLoginInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxLoginInformation.Anchor")));
            this.groupBoxLoginInformation.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxLoginInformation.BackgroundImage")));
            this.groupBoxLoginInformation.Controls.Add(this.labelPassword);
            this.groupBoxLoginInformation.Controls.Add(this.checkBoxUseSSL);
            this.groupBoxLoginInformation.Controls.Add(this.textBoxPassword);
            this.groupBoxLoginInformation.Controls.Add(this.labelUsername);
            this.groupBoxLoginInformation.Controls.Add(this.textBoxUsername);
            this.groupBoxLoginInformation.Controls.Add(this.textBoxServer);
            this.groupBoxLoginInformation.Controls.Add(this.labelServer);
            this.groupBoxLoginInformation.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxLoginInformation.Dock")));
            this.groupBoxLoginInformation.Enabled = ((bool)(resources.GetObject("groupBoxLoginInformation.Enabled")));
            this.groupBoxLoginInformation.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxLoginInformation.Font")));
            this.groupBoxLoginInformation.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxLoginInformation.ImeMode")));
            this.groupBoxLoginInformation.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxLoginInformation.Location")));
            this.groupBoxLoginInformation.Name = "groupBoxLoginInformation";
            this.groupBoxLoginInformation.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxLoginInformation.RightToLeft")));
            this.groupBoxLoginInformation.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxLoginInformation.Size")));
            this.groupBoxLoginInformation.TabIndex = ((int)(resources.GetObject("groupBoxLoginInformation.TabIndex")));
            this.groupBoxLoginInformation.TabStop = false;
            this.groupBoxLoginInformation.Text = resources.GetString("groupBoxLoginInformation.Text");
            this.groupBoxLoginInformation.Visible = ((bool)(resources.GetObject("groupBoxLoginInformation.Visible")));
            // 
            // groupBoxSelectProfile
            // 
            this.groupBoxSelectProfile.AccessibleDescription = ((string)(resources.GetObject("groupBoxSelectProfile.AccessibleDescription")));
            this.groupBoxSelectProfile.AccessibleName = ((string)(resources.GetObject("groupBoxSelectProfile.AccessibleName")));
            this.groupBoxSelectProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxSelectProfile.Anchor")));
            this.groupBoxSelectProfile.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxSelectProfile.BackgroundImage")));
            this.groupBoxSelectProfile.Controls.Add(this.buttonEditProfiles);
            this.groupBoxSelectProfile.Controls.Add(this.comboBoxProfiles);
            this.groupBoxSelectProfile.Controls.Add(this.checkBoxAutomaticLogin);
            this.groupBoxSelectProfile.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxSelectProfile.Dock")));
            this.groupBoxSelectProfile.Enabled = ((bool)(resources.GetObject("groupBoxSelectProfile.Enabled")));
            this.groupBoxSelectProfile.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxSelectProfile.Font")));
            this.groupBoxSelectProfile.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxSelectProfile.ImeMode")));
            this.groupBoxSelectProfile.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxSelectProfile.Location")));
            this.groupBoxSelectProfile.Name = "groupBoxSelectProfile";
            this.groupBoxSelectProfile.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxSelectProfile.RightToLeft")));
            this.groupBoxSelectProfile.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxSelectProfile.Size")));
            this.groupBoxSelectProfile.TabIndex = ((int)(resources.GetObject("groupBoxSelectProfile.TabIndex")));
            this.groupBoxSelectProfile.TabStop = false;
            this.groupBoxSelectProfile.Text = resources.GetString("groupBoxSelectProfile.Text");
            this.groupBoxSelectProfile.Visible = ((bool)(resources.GetObject("groupBoxSelectProfile.Visible")));
            // 
            // buttonEditProfiles
            // 
            this.buttonEditProfiles.AccessibleDescription = ((string)(resources.GetObject("buttonEditProfiles.AccessibleDescription")));
            this.buttonEditProfiles.AccessibleName = ((string)(resources.GetObject("buttonEditProfiles.AccessibleName")));
            this.buttonEditProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonEditProfiles.Anchor")));
            this.buttonEditProfiles.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonEditProfiles.BackgroundImage")));
            this.buttonEditProfiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonEditProfiles.Dock")));
            this.buttonEditProfiles.Enabled = ((bool)(resources.GetObject("buttonEditProfiles.Enabled")));
            this.buttonEditProfiles.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonEditProfiles.FlatStyle")));
            this.buttonEditProfiles.Font = ((System.Drawing.Font)(resources.GetObject("buttonEditProfiles.Font")));
            this.buttonEditProfiles.Image = ((System.Drawing.Image)(resources.GetObject("buttonEditProfiles.Image")));
            this.buttonEditProfiles.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonEditProfiles.ImageAlign")));
            this.buttonEditProfiles.ImageIndex = ((int)(resources.GetObject("buttonEditProfiles.ImageIndex")));
            this.buttonEditProfiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonEditProfiles.ImeMode")));
            this.buttonEditProfiles.Location = ((System.Drawing.Point)(resources.GetObject("buttonEditProfiles.Location")));
            this.buttonEditProfiles.Name = "buttonEditProfiles";
            this.buttonEditProfiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonEditProfiles.RightToLeft")));
            this.buttonEditProfiles.Size = ((System.Drawing.Size)(resources.GetObject("buttonEditProfiles.Size")));
            this.buttonEditProfiles.TabIndex = ((int)(resources.GetObject("buttonEditProfiles.TabIndex")));
            this.buttonEditProfiles.Text = resources.GetString("buttonEditProfiles.Text");
            this.buttonEditProfiles.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonEditProfiles.TextAlign")));
            this.buttonEditProfiles.Visible = ((bool)(resources.GetObject("buttonEditProfiles.Visible")));
            this.buttonEditProfiles.Click += new System.EventHandler(this.buttonEditProfiles_Click);
            // 
            // comboBoxProfiles
            // 
            this.comboBoxProfiles.AccessibleDescription = ((string)(resources.GetObject("comboBoxProfiles.AccessibleDescription")));
            this.comboBoxProfiles.AccessibleName = ((string)(resources.GetObject("comboBoxProfiles.AccessibleName")));
            this.comboBoxProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("comboBoxProfiles.Anchor")));
            this.comboBoxProfiles.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comboBoxProfiles.BackgroundImage")));
            this.comboBoxProfiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("comboBoxProfiles.Dock")));
            this.comboBoxProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxProfiles.Enabled = ((bool)(resources.GetObject("comboBoxProfiles.Enabled")));
            this.comboBoxProfiles.Font = ((System.Drawing.Font)(resources.GetObject("comboBoxProfiles.Font")));
            this.comboBoxProfiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("comboBoxProfiles.ImeMode")));
            this.comboBoxProfiles.IntegralHeight = ((bool)(resources.GetObject("comboBoxProfiles.IntegralHeight")));
            this.comboBoxProfiles.ItemHeight = ((int)(resources.GetObject("comboBoxProfiles.ItemHeight")));
            this.comboBoxProfiles.Location = ((System.Drawing.Point)(resources.GetObject("comboBoxProfiles.Location")));
            this.comboBoxProfiles.MaxDropDownItems = ((int)(resources.GetObject("comboBoxProfiles.MaxDropDownItems")));
            this.comboBoxProfiles.MaxLength = ((int)(resources.GetObject("comboBoxProfiles.MaxLength")));
            this.comboBoxProfiles.Name = "comboBoxProfiles";
            this.comboBoxProfiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("comboBoxProfiles.RightToLeft")));
            this.comboBoxProfiles.Size = ((System.Drawing.Size)(resources.GetObject("comboBoxProfiles.Size")));
            this.comboBoxProfiles.Sorted = true;
            this.comboBoxProfiles.TabIndex = ((int)(resources.GetObject("comboBoxProfiles.TabIndex")));
            this.comboBoxProfiles.Text = resources.GetString("comboBoxProfiles.Text");
            this.comboBoxProfiles.Visible = ((bool)(resources.GetObject("comboBoxProfiles.Visible")));
            this.comboBoxProfiles.SelectedIndexChanged += new System.EventHandler(this.comboBoxProfiles_SelectedIndexChanged);
            // 
            // FormConnect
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
            this.Controls.Add(this.groupBoxSelectProfile);
            this.Controls.Add(this.groupBoxLoginInformation);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "FormConnect";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.Activated += new System.EventHandler(this.FormConnect_Activated);
            this.groupBoxLoginInformation.ResumeLayout(false);
            this.groupBoxSelectProfile.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void FormConnect_Activated(object sender, System.EventArgs e)
		{
			// This runs only once, so later activations, such as after a child dialog closes, do
			// not move focus. The checks run here rather than in the constructor because
			// IsAdminLogin and IsIDE are set after it.
			if(!_activated)
			{
				// Selecting all lets typing replace a prefilled user name; when one is present,
				// focus goes to the password instead.
				this.textBoxUsername.SelectAll();
                if(this.textBoxUsername.Text == string.Empty)
                {
                    this.textBoxUsername.Focus();
                }
                else
                {
                    this.textBoxPassword.Focus();
                }

                // These apply admin and IDE mode, which were set after construction, and set OK
                // for the prefilled values.
                CheckCheckBoxes();
				CheckButtons();
				
				_activated = true;
			}
		}

        private bool ValidateServer()
        {
            // Blank server text disables OK; a leading '/' is a path with no host.
            if(this.textBoxServer.Text.Trim().Length == 0)
            {
                return false;
            }
            // Only a '/' at index 0 fails. For example, "/path" is rejected while "host/path"
            // passes.
            if( this.textBoxServer.Text.IndexOf( '/' ) == 0 )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the server, the user name is not trimmed, so a name made only of spaces passes.
        /// </summary>
        private bool ValidateUsername()
        {
            if(this.textBoxUsername.Text.Length == 0)
            {
                return false;
            }
            return true;
        }

        private bool ValidatePassword()
        {
            // Empty passwords are accepted.
            return true;
        }

        /// <summary>
        /// Decides whether automatic login can be offered. It needs a non-admin, non-IDE session
        /// and a selected profile that remembers its password; in every other branch the box is
        /// unchecked and disabled.
        /// </summary>
        private void CheckCheckBoxes()
        {
            // An admin login empties the profile list and disables profile editing for the rest of
            // the dialog's life.
            if(_bIsAdminLogin)
            {
                this.checkBoxAutomaticLogin.Checked = false;
                this.checkBoxAutomaticLogin.Enabled = false;
                // Once this runs, the list stays empty and disabled, because nothing shown
                // re-enables it and RefreshProfileList only runs again through the now-disabled
                // edit button.
                this.comboBoxProfiles.SelectedIndex = -1;
                this.comboBoxProfiles.Items.Clear();
                this.comboBoxProfiles.Enabled = false;
                this.buttonEditProfiles.Enabled = false;
            }
            else if(this.comboBoxProfiles.SelectedIndex == -1)
            {
                this.checkBoxAutomaticLogin.Checked = false;
                this.checkBoxAutomaticLogin.Enabled = false;
            }
            else
            {
                if( _bIsIDE )
                {
                    this.checkBoxAutomaticLogin.Checked = false;
                    this.checkBoxAutomaticLogin.Enabled = false;
                }
                else
                {
        	        // The profile is looked up again by name each time, so it reflects the
        	        // LoginProfiles from the latest refresh.
        	        VaultClientOperationsLib.LoginProfiles.Profile profile = _Profiles.GetProfile( (string)comboBoxProfiles.SelectedItem );
                    if(profile != null)
                    {
                        // Enables the box but leaves its checked state as the caller set it.
                        if( profile.RememberPassword)
                        {
                            this.checkBoxAutomaticLogin.Enabled = true;
                        }
                        else
                        {
                            this.checkBoxAutomaticLogin.Checked = false;
                            this.checkBoxAutomaticLogin.Enabled = false;
                        }
                    }
                    else
                    {
                        this.checkBoxAutomaticLogin.Checked = false;
                        this.checkBoxAutomaticLogin.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Every edit handler and profile load calls this after CheckCheckBoxes, so OK always
        /// tracks the current boxes. For example, server "host" with an empty user name disables
        /// it.
        /// </summary>
        private void CheckButtons()
        {
            if(ValidateServer() && ValidateUsername() && ValidatePassword())
            {
                this.buttonOK.Enabled = true;
            }
            else
            {
                this.buttonOK.Enabled = false;
            }
        }

        public bool UseSSL
        {
            get
            {
                return this.checkBoxUseSSL.Checked;
            }
        }

        public string ServiceString
        {
            get
            {
                return _serviceString;
            }
        }

        /// <summary>
        /// Setting false lasts only until the next CheckCheckBoxes call, which can re-enable the
        /// box for a profile that remembers its password, except in admin or IDE mode.
        /// </summary>
        public bool EnableAutomaticLogin
        {
            get
            {
                return this.checkBoxAutomaticLogin.Enabled;
            }
            set
            {
                this.checkBoxAutomaticLogin.Enabled = value;
            }
        }

        /// <summary>
        /// Unlike URL, this keeps the case and any scheme the user typed, and adds no service
        /// string.
        /// </summary>
        public string ExactServerString
        {
            get
            {
                return this.textBoxServer.Text.Trim();
            }
        }

        /// <summary>
        /// Getting builds a new string from the boxes; setting splits the value into them. A round
        /// trip can therefore lower-case the path, drop ports 80 and 443, and add the service
        /// string.
        /// </summary>
        public string URL
        {
            get
            {
                return MakeURL();
            }
            set
            {
                SetURL( value );
            }
        }

        /// <summary>
        /// Setting fires textBoxUsername_TextChanged, which can drop a selected profile that stores
        /// a user name.
        /// </summary>
        public string Username
        {
            get
            {
                return this.textBoxUsername.Text;
            }
            set
            {
                this.textBoxUsername.Text = value;
            }
        }

        /// <summary>
        /// Setting fires textBoxPassword_TextChanged, which can drop a selected profile that
        /// remembers its password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.textBoxPassword.Text;
            }
            set
            {
                this.textBoxPassword.Text = value;
            }
        }

        public string Profile
        {
            get
            {
                // Returns an empty string, not null, when nothing is selected.
                if( this.comboBoxProfiles.SelectedIndex != -1 )
                {
                    return (string)(this.comboBoxProfiles.SelectedItem);
                }
                return string.Empty;
            }
            set
            {
                // A null name leaves the current selection as it is.
                if( value != null )
                {
                    // Selecting a listed name raises SelectedIndexChanged, which overwrites the
                    // user, password, server and SSL boxes with that profile's values.
                    this.comboBoxProfiles.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Write-only; CheckCheckBoxes reads the flag on later calls.
        /// </summary>
        public bool IsIDE
        {
            set
            {
                _bIsIDE = value;
                // False never shows the box again.
                if(_bIsIDE)
                {
                    this.checkBoxAutomaticLogin.Visible = false;
                }
            }
        }

        /// <summary>
        /// Write-only; forwards to SetAdminSettings, where false does nothing.
        /// </summary>
        public bool IsAdminLogin
        {
            set
            {
                SetAdminSettings(value);
            }
        }

        private void SetAdminSettings(bool IsAdmin)
        {
            // Only true changes state; false never clears an earlier admin setting.
            if(IsAdmin)
            {
                _bIsAdminLogin = IsAdmin;
                // This disables the box at once; CheckCheckBoxes later unchecks it and empties the
                // profile list.
                EnableAutomaticLogin = false;
            }
        }

        public bool AutomaticLogin
        {
            get
            {
                // A checked but disabled box reports false, so callers get the effective choice.
                return (this.checkBoxAutomaticLogin.Enabled && this.checkBoxAutomaticLogin.Checked);
            }
            set
            {
                // A true value is reported by the getter only while the box is enabled; in the
                // Hashtable constructor, the Profile selection that follows decides that.
                this.checkBoxAutomaticLogin.Checked = value;
            }
        }

        private string MakeURL()
        {
            string url = string.Empty;

            if(this.checkBoxUseSSL.Checked)
            {
                url += "https://";
            }
            else
            {
                url += "http://";
            }
            string host = this.textBoxServer.Text.Trim();
            // Lower-casing first lets the next two lines strip a scheme typed in any case. The
            // path is lower-cased too, and the scheme always comes from the SSL box.
            host = host.ToLower();
            host = host.Replace("http://","");
            host = host.Replace("https://","");
            url += host;

            // A '/' anywhere in the remaining text, even after a port, counts as a typed path, so
            // the service string is not appended.
            if( ( host.IndexOf( '/' ) == -1 ) && ( _serviceString != null ) )
            {
                url += _serviceString;
            }
            return url;
        }

        /// <summary>
        /// The inverse of MakeURL: it fills the server box and the SSL box. A null or empty URL
        /// clears the server box but leaves the SSL box as it was.
        /// </summary>
        private void SetURL( string url )
        {
            if( ( url != null ) && ( url != string.Empty ) )
            {
                // If new Uri throws, the server and SSL boxes keep their values; every exception
                // here is swallowed.
                try
                {
                    Uri uri = new Uri( url );
                    // These writes fire the TextChanged and CheckedChanged handlers. Outside a
                    // profile load, such as through the URL setter, they deselect the current
                    // profile.
                    this.textBoxServer.Text = uri.Host;
                    // Ports 80 and 443 are left out whatever the scheme; the scheme is carried by
                    // the SSL box instead.
                    if( ( uri.Port != 80 ) && ( uri.Port != 443 ) )
                    {
                        this.textBoxServer.Text = string.Format( "{0}:{1}",uri.Host,uri.Port.ToString() );
                    }
                    // The path stays in the server box only when it differs from the service
                    // string, ignoring case, so MakeURL can add the service string back. Example:
                    // a URL on port 8080 whose path equals the service string shows as
                    // "host:8080"; the same URL with path "/other" shows as "host:8080/other".
                    if( ( _serviceString == null ) || ( uri.PathAndQuery.ToUpper() != _serviceString.ToUpper() ) )
                    {
                        this.textBoxServer.Text += uri.PathAndQuery;
                    }
                    // Any scheme other than https unchecks the box.
                    if( uri.Scheme.ToLower() == Uri.UriSchemeHttps.ToLower() )
                    {
                        this.checkBoxUseSSL.Checked = true;
                    }
                    else
                    {
                        this.checkBoxUseSSL.Checked = false;
                    }
                }
                catch{}
            }
            else
            {
                textBoxServer.Text = string.Empty;
            }
        }

        private void RefreshProfileList()
        {
			// A new LoginProfiles is built on each refresh so later GetProfile calls see edits
			// made in the profiles dialog. The combo box is sorted, so the order of ListProfiles
			// does not carry over.
			_Profiles = new VaultClientOperationsLib.LoginProfiles(_ci);
			// BeginUpdate and EndUpdate stop the list from redrawing after every added name.
			comboBoxProfiles.BeginUpdate();

			// Clearing the items also drops the selection, so callers that need it must reselect
			// by name.
			comboBoxProfiles.Items.Clear();
			ArrayList profiles = _Profiles.ListProfiles();

			// A null list leaves the combo box empty.
			if(profiles != null) 
			{
				foreach(string profile in profiles) 
				{
					comboBoxProfiles.Items.Add(profile);
				}
			}

			comboBoxProfiles.EndUpdate();
        }

        /// <summary>
        /// Once admin mode is set, this always opens the admin topic, because the flag cannot
        /// return to false.
        /// </summary>
        private void buttonHelp_Click( object sender, System.EventArgs e )
        {
            if(_bIsAdminLogin)
            {
                HelpManager.VaultShowHelp(this, HelpButtonID.AdminLogin);
            }
            else
            {
                HelpManager.VaultShowHelp(this, HelpButtonID.Connect);
            }
        }

		/// <summary>
		/// Loads the chosen profile: the user name always, the password only if the profile
		/// remembers it, and the server and SSL choice through SetURL.
		/// </summary>
		private void comboBoxProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Returning here also skips the checks below, because the handler that cleared the
			// selection runs them itself.
			if(comboBoxProfiles.SelectedIndex == -1) 
			{
				return;
			}

            // The flag stops the TextChanged and CheckedChanged handlers from deselecting the
            // profile while its own values are written in, including the SSL box that SetURL sets.
            _UpdatingProfile = true;

			VaultClientOperationsLib.LoginProfiles.Profile profile = _Profiles.GetProfile( (string)comboBoxProfiles.SelectedItem );
			if(profile != null) 
			{
                this.textBoxUsername.Text = profile.UserName;
                if( profile.RememberPassword == true )
                {
                    this.textBoxPassword.Text = profile.Password;
                }
                else
                {
                    this.textBoxPassword.Text = "";
                }
                // A profile with an empty or null server clears the server box.
                SetURL( profile.Server );
			}

            // Resetting the flag before the checks lets later typing drop the selection again.
            _UpdatingProfile = false;

			CheckCheckBoxes();
			CheckButtons();
		}

        /// <summary>
        /// Opens the profile editor modally, starting from the current selection, then reloads the
        /// names and restores that selection.
        /// </summary>
        private void buttonEditProfiles_Click(object sender, System.EventArgs e)
        {
			// These are our current selections, remember them in case the added any/some/none
			string selectedProfile = (string)comboBoxProfiles.SelectedItem;
            FormEditProfiles editDialog = new FormEditProfiles( _ci );
			editDialog.CurrentProfile = selectedProfile;
			editDialog.ShowDialog();

			RefreshProfileList();

			// Refreshing clears the list and the selection. The old profile is reselected only if
			// it still exists, which reloads its possibly edited values into the boxes.
			if( ( selectedProfile != null ) && comboBoxProfiles.Items.Contains(selectedProfile) ) 
			{
				// This raises SelectedIndexChanged, which replaces the boxes' contents with the
				// profile's stored values.
				comboBoxProfiles.SelectedItem = selectedProfile;
			} 

        }

		/// <summary>
		/// Editing the user name drops the profile selection only if the profile stores a user
		/// name, so a profile without one stays selected while it is typed.
		/// </summary>
		private void textBoxUsername_TextChanged(object sender, System.EventArgs e)
        {
            if(!this._UpdatingProfile)
            {
                if(comboBoxProfiles.SelectedIndex != -1)
                {
                    VaultClientOperationsLib.LoginProfiles.Profile profile = _Profiles.GetProfile( (string)comboBoxProfiles.SelectedItem );
                    if(profile != null)
                    {
                        if((profile.UserName != null) && (profile.UserName.Length > 0))
                        {
                            // Setting the index to -1 raises SelectedIndexChanged, which returns
                            // early, so the typed values stay.
                            comboBoxProfiles.SelectedIndex = -1;
                        }
                    }
                }
            }

            // These also run during a profile load, so CheckCheckBoxes may see a half-written
            // profile; the selection handler runs both checks again once loading ends.
            CheckCheckBoxes();
            CheckButtons();
        }

        /// <summary>
        /// Editing the password drops the selection only if the profile remembers its password.
        /// </summary>
        private void textBoxPassword_TextChanged(object sender, System.EventArgs e)
        {
            // A profile that does not remember its password stays selected while one is typed, and
            // CheckCheckBoxes keeps its automatic login disabled.
            if(!this._UpdatingProfile)
            {
                if(comboBoxProfiles.SelectedIndex != -1)
                {
                    VaultClientOperationsLib.LoginProfiles.Profile profile = _Profiles.GetProfile( (string)comboBoxProfiles.SelectedItem );
                    if(profile != null)
                    {
                        if( profile.RememberPassword == true )
                        {
                            comboBoxProfiles.SelectedIndex = -1;
                        }
                    }
                }
            }

            CheckCheckBoxes();
            CheckButtons();
        }

        /// <summary>
        /// Editing the server drops the selection only if the profile stores a server.
        /// </summary>
        private void textBoxServer_TextChanged(object sender, System.EventArgs e)
        {
            // Changing the server of a profile that stores one deselects it, so the typed server
            // text is what MakeURL later uses.
            if(!this._UpdatingProfile)
            {
                if(comboBoxProfiles.SelectedIndex != -1)
                {
                    VaultClientOperationsLib.LoginProfiles.Profile profile = _Profiles.GetProfile( (string)comboBoxProfiles.SelectedItem );
                    if(profile != null)
                    {
                        if((profile.Server != null) && (profile.Server.Length > 0))
                        {
                            comboBoxProfiles.SelectedIndex = -1;
                        }
                    }
                }
            }

            CheckCheckBoxes();
            CheckButtons();
        }

        /// <summary>
        /// Outside a profile load, any change to the SSL box drops the selection, because the
        /// scheme is read from the stored server.
        /// </summary>
        private void checkBoxUseSSL_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unlike the text handlers, this does not look at the profile's contents before
            // deselecting.
            if(!this._UpdatingProfile)
            {
                comboBoxProfiles.SelectedIndex = -1;
            }

            CheckCheckBoxes();
            CheckButtons();
        }

		/// <summary>
		/// This method creates a Hashtable containing the results of the
		/// dialog.  Hashtables are used as Output types from the dialog
		/// because the standard Framework objects (Image, Icon, etc.)
		/// cannot cross domains using .NET Remoting.  By using a Hashtable
		/// as an output type, the dialog is guaranteed to function in all
		/// modes of the Vault Client (Standalone, Web, API, etc.) 
		/// </summary>
		/// <returns>The Output Parameters of the dialog</returns>
		public override Hashtable GetDialogOutput()
		{
			Hashtable outputParams = new Hashtable();

            // Password is written even when empty, and Profile is an empty string rather than null
            // when no profile is selected.
            outputParams[Properties.Username] = this.Username;
            outputParams[Properties.Password] = this.Password;
            // URL is built from the current boxes at call time, not stored.
            outputParams[Properties.URL] = this.URL;
            outputParams[Properties.Profile] = this.Profile;
            outputParams[Properties.ExactServerString] = this.ExactServerString;

            // AutomaticLogin is the effective value, false whenever the box is disabled. UseSSL
            // matches the scheme that MakeURL put into URL.
            outputParams[Properties.AutomaticLogin] = this.AutomaticLogin;
			outputParams[Properties.UseSSL] = this.UseSSL;

			return outputParams;
		}
    }
}
