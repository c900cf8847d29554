/*
 * A modal dialog that asks for a local folder to unshelve a repository path into, and whether that
 * folder becomes a working folder or is used as a non-working folder. The caller passes a
 * Hashtable keyed by Properties, reads the results back from GetDialogOutput, and the OK handler
 * validates the path before the dialog may close. The radio handlers keep _setWorkingFolder in
 * step with the selection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;

namespace VaultClientPresentationLib
{
    public class FormSetWorkingFolderUnshelve : FormDialogBase_Fixed
	{
        private VaultClientUILib.AutoCompleteTextBox textBoxPath;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.RadioButton radioButtonWF;
        private System.Windows.Forms.RadioButton radioButtonNonWF;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Only refreshed from the text box when OK is clicked or through the FolderPath setter, so
		/// typing alone does not change it.
		/// </summary>
		private string _folderPath = "";
        private bool   _setWorkingFolder = true;
        private string _repositoryPath = "";

		/// <summary>
		/// The setter writes both the text box and the field, so a browsed path is shown and stored
		/// at once.
		/// </summary>
		public string FolderPath
		{
			get{return _folderPath;}
			set
			{
				textBoxPath.Text = value;
				_folderPath = value;
			}
		}

        public string RepositoryPath
        {
            get{return _repositoryPath;}
            set{ _repositoryPath = value; }
        }

        /// <summary>
        /// When ForceNonWF is true, the working-folder choice is disabled and the non-working
        /// option is preselected; the repository path is formatted into the localized title.
        /// </summary>
        public FormSetWorkingFolderUnshelve( Hashtable inputParams ) : this()
        {
            // Both ForceNonWF (a bool) and RepositoryPath must be present in the table, because
            // the values are cast directly.
            if ( (bool)inputParams[Properties.ForceNonWF] )
            {
                this.radioButtonWF.Enabled = false;
                this.radioButtonNonWF.Checked = true;
                this._setWorkingFolder = false;
            
            }
            else
            {
                this.radioButtonWF.Checked = true;
                this._setWorkingFolder = true;

            }
            this._repositoryPath = (string)inputParams[Properties.RepositoryPath];

            this.Text = string.Format( Resources.DialogStrings.GetString("FormSetWorkingFolderUnshelve_title"),
                                        this._repositoryPath );
            this.textBoxPath.AutoCompleteFileSystemDirectories = true;
        }

		/// <summary>
		/// Replaces the designer's placeholder texts with localized strings and clears the path
		/// box.
		/// </summary>
		public FormSetWorkingFolderUnshelve()
		{
			InitializeComponent();

            this.buttonBrowse.Text = Resources.DialogStrings.GetString("buttonBrowse");
            this.buttonOK.Text     = Resources.DialogStrings.GetString("buttonOK");
            this.buttonCancel.Text = Resources.DialogStrings.GetString("buttonCancel");
            this.radioButtonWF.Text = Resources.DialogStrings.GetString("FormSetWorkingFolderUnshelve_setWorkingFolder");
            this.radioButtonNonWF.Text = Resources.DialogStrings.GetString("FormSetWorkingFolderUnshelve_useAsNonWorkingFolder");

            this.textBoxPath.Text = "";
            BrandingHelpers.BrandForm(this); 
        }
	
        /// <summary>
        /// These are the Hashtable keys: ForceNonWF and RepositoryPath are read as input, while
        /// FolderPath and SetWorkingFolder are written as output.
        /// </summary>
        public enum Properties
        {
            ForceNonWF,
            FolderPath,
            SetWorkingFolder,
            RepositoryPath
        }	

		private void browseButton_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

			// Starts the browser at the typed path when there is one.
			if ( textBoxPath.Text != null && textBoxPath.Text != string.Empty )
			{
				folderBrowserDialog.SelectedPath = textBoxPath.Text;
			}

			if ( folderBrowserDialog.ShowDialog() == DialogResult.OK )
			{
				FolderPath = folderBrowserDialog.SelectedPath;
			}

			folderBrowserDialog.Dispose();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
            // Copies the text before validating, so GetDialogOutput returns what was typed.
            this._folderPath = this.textBoxPath.Text;

            // OK is set first, and each failing branch resets it to None, which keeps the form
            // open because buttonOK has no DialogResult of its own.
            DialogResult = DialogResult.OK;

			// Check that valid path was entered
			if ( _folderPath == null || _folderPath == string.Empty )
			{
				MessageBox.Show( "The folder path that you have provided is blank.  Please provide a path." );

				DialogResult = DialogResult.None;
			}
            // if the directory does not exist, prompt to create it
            else if ( !System.IO.Directory.Exists( _folderPath ) ) 
            {
                // For example, typing C:\work\new when it is missing shows "Directory C:\work\new
                // does not exist" and asks whether to create it.
                string msg = string.Format( "Directory {0} does not exist.  Would you like to create it?", this._folderPath );
                if (MessageBox.Show( msg, "Create directory?", System.Windows.Forms.MessageBoxButtons.YesNo ) 
                    == DialogResult.Yes )
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory( _folderPath );
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show( "Could not create " + _folderPath + " -- " + ex.Message );
                        // If creating the folder fails, the dialog stays open so the path can be
                        // corrected.
                        DialogResult = DialogResult.None;
                    }
                }
                else
                {
                    DialogResult = DialogResult.None;
                }
				
			}
		}

        private void radioButtonWF_CheckedChanged(object sender, System.EventArgs e)
        {
            // Switching the selection fires both handlers, and each derives the same value, so the
            // order in which they run does not matter.
            this._setWorkingFolder = this.radioButtonWF.Checked;
        }

        private void radioButtonNonWF_CheckedChanged(object sender, System.EventArgs e)
        {
            this._setWorkingFolder = !this.radioButtonNonWF.Checked;
        }

        /// <summary>
        /// Builds a new table on each call from the stored fields; it does not check whether the
        /// dialog was cancelled.
        /// </summary>
        public override Hashtable GetDialogOutput()
        {
            Hashtable outputParams = new Hashtable();
            outputParams[Properties.FolderPath] = this._folderPath;
            outputParams[Properties.SetWorkingFolder] = this._setWorkingFolder;
            return outputParams;
        }


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.textBoxPath = new VaultClientUILib.AutoCompleteTextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.radioButtonWF = new System.Windows.Forms.RadioButton();
            this.radioButtonNonWF = new System.Windows.Forms.RadioButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxPath
            // 
            this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPath.Location = new System.Drawing.Point(8, 8);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(328, 20);
            this.textBoxPath.TabIndex = 0;
            this.textBoxPath.Text = "textBoxPath";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Location = new System.Drawing.Point(344, 8);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(80, 24);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "buttonBrowse";
            this.buttonBrowse.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // radioButtonWF
            // 
            this.radioButtonWF.Location = new System.Drawing.Point(8, 40);
            this.radioButtonWF.Name = "radioButtonWF";
            this.radioButtonWF.Size = new System.Drawing.Size(336, 24);
            this.radioButtonWF.TabIndex = 2;
            this.radioButtonWF.Text = "radioButtonWF";
            this.radioButtonWF.CheckedChanged += new System.EventHandler(this.radioButtonWF_CheckedChanged);
            // 
            // radioButtonNonWF
            // 
            this.radioButtonNonWF.Location = new System.Drawing.Point(8, 64);
            this.radioButtonNonWF.Name = "radioButtonNonWF";
            this.radioButtonNonWF.Size = new System.Drawing.Size(336, 24);
            this.radioButtonNonWF.TabIndex = 3;
            this.radioButtonNonWF.Text = "radioButtonNonWF";
            this.radioButtonNonWF.CheckedChanged += new System.EventHandler(this.radioButtonNonWF_CheckedChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(352, 96);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 24);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "buttonCancel";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(272, 96);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // FormSetWorkingFolderUnshelve
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(432, 126);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.radioButtonNonWF);
            this.Controls.Add(this.radioButtonWF);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxPath);
            this.Name = "FormSetWorkingFolderUnshelve";
            this.Text = "FormSetWorkingFolderUnshelve";
            this.ResumeLayout(false);

        }
		#endregion
	}
}
