/*
 * Lets the user choose between the Windows default viewer and a custom viewer program, plus a
 * Shift-only option. The controls themselves hold all the state. The Hashtable constructor writes
 * incoming values into them through the public properties, and GetDialogOutput reads them back
 * into a new Hashtable keyed by the Properties enum. Selecting the custom radio button enables the
 * path box and Browse button, and deselecting it disables them. The Load handler replaces the
 * designer's placeholder captions with resource strings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Dialog for choosing the viewer used to show files.
	/// </summary>
	public class FormView : FormDialogBase_Fixed
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button  buttonHelp;
		private System.Windows.Forms.RadioButton radioUseWinDefault;
		private System.Windows.Forms.RadioButton radioUseCustom;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.TextBox textCustomPath;
		private System.Windows.Forms.CheckBox checkBoxOnlyShowWithShift;
		private System.Windows.Forms.Button browsebutton;

		private System.ComponentModel.IContainer components;
		/// <summary>The dialog strings of this library (Resources.DialogStrings).</summary>
		private static readonly System.Resources.ResourceManager ResourceStrings = Resources.DialogStrings;

		/// <summary>
		/// These are the keys of both the input and output Hashtables. The key must be the enum
		/// value itself, because a boxed int or a string with the same name is a different
		/// Hashtable key.
		/// </summary>
		public enum Properties
		{
			UseDefaultViewer,
			CustomViewer,
			OnlyShowWithShift,
			HideControlsForIDE
		}
		/// <summary>
		/// Runs the default constructor first, so the controls exist before the values are applied.
		/// UseDefaultViewer and OnlyShowWithShift must be present as bools, because unboxing a
		/// missing entry throws. CustomViewer may be missing and then reads as null.
		/// </summary>
		public FormView(Hashtable inputParams):this()
		{
			UseDefaultViewer = (bool)inputParams[Properties.UseDefaultViewer];
			CustomViewer = (string)inputParams[Properties.CustomViewer];
			OnlyShowWithShift = (bool)inputParams[Properties.OnlyShowWithShift];
			// This key is optional: if it is absent, the Shift checkbox stays visible.
			if (inputParams[Properties.HideControlsForIDE] != null && ((bool)inputParams[Properties.HideControlsForIDE]))
			{
				HideControlsForIDE();
			}
		}

		/// <summary>
		/// Starts in the default-viewer state with the path box and Browse button disabled. Only
		/// the title comes from resources here; the other captions are filled in by FormView_Load.
		/// </summary>
		public FormView()
		{
			InitializeComponent();

			this.textCustomPath.Enabled = false;
			this.browsebutton.Enabled = false;
			this.radioUseWinDefault.Checked = true;
			this.radioUseCustom.Checked = false;

			this.Text = ResourceStrings.GetString("FormView_Title");
		}

		#region Public Properties
	
		public string Message
		{
			get
			{
				return labelMessage.Text;
			}
			set
			{
				labelMessage.Text = value;
			}
		}

        public string UsingCustomMessage
        {
            get
            {
                return radioUseCustom.Text;
            }
            set
            {
                radioUseCustom.Text = value;
            }
        }

        public string UsingDefaultMessage
        {
            get
            {
                return radioUseWinDefault.Text;
            }
            set
            {
                radioUseWinDefault.Text = value;
            }
        }
				
		/// <summary>
		/// No separate field backs this property, so reading it returns whatever the user left in
		/// the checkbox.
		/// </summary>
		public bool OnlyShowWithShift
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

		public bool UseDefaultViewer
		{
			get
			{
				return radioUseWinDefault.Checked;
			}
			// Enabled is set here directly because CheckedChanged does not fire when
			// radioUseCustom already holds the new state, such as false right after construction.
			set
			{
				radioUseWinDefault.Checked = value;
				radioUseCustom.Checked = !value;
				textCustomPath.Enabled  = !value;
				browsebutton.Enabled = !value;
				
			}
		}

		/// <summary>
		/// Returns the box text as typed or browsed, with no check that the file exists.
		/// </summary>
		public string CustomViewer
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
		/// <summary>
		/// This only hides the checkbox. Its value is still returned by GetDialogOutput.
		/// </summary>
		public void HideControlsForIDE()
		{
			checkBoxOnlyShowWithShift.Visible = false;
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			// Only contained components are released, and only on the disposing path.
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
		/// <summary>
		/// Setting DialogResult on buttonOK and buttonCancel makes a click close the modal dialog
		/// with that result. AcceptButton and CancelButton map Enter and Esc to the same buttons.
		/// The placeholder Text values are overwritten in FormView_Load.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.textCustomPath = new System.Windows.Forms.TextBox();
			this.radioUseWinDefault = new System.Windows.Forms.RadioButton();
			this.radioUseCustom = new System.Windows.Forms.RadioButton();
			this.labelMessage = new System.Windows.Forms.Label();
			this.checkBoxOnlyShowWithShift = new System.Windows.Forms.CheckBox();
			this.browsebutton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(176, 120);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "buttonOK";
			this.buttonOK.DialogResult = DialogResult.OK;
			// 
			// buttonCancel
			// 
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(256, 120);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			// 
			// buttonHelp
			// 
			this.buttonHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonHelp.Location = new System.Drawing.Point(336, 120);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.TabIndex = 8;
			this.buttonHelp.Text = "buttonHelp";
			this.buttonHelp.Click += new EventHandler(buttonHelp_Click);
			// 
			// textCustomPath
			// 
			this.textCustomPath.Location = new System.Drawing.Point(80, 56);
			this.textCustomPath.Name = "textCustomPath";
			this.textCustomPath.Size = new System.Drawing.Size(248, 20);
			this.textCustomPath.TabIndex = 3;
			this.textCustomPath.Text = "";
			// 
			// radioUseWinDefault
			// 
			this.radioUseWinDefault.Location = new System.Drawing.Point(24, 32);
			this.radioUseWinDefault.Name = "radioUseWinDefault";
			this.radioUseWinDefault.Size = new System.Drawing.Size(392, 24);
			this.radioUseWinDefault.TabIndex = 1;
			// 
			// radioUseCustom
			// 
			this.radioUseCustom.Location = new System.Drawing.Point(24, 56);
			this.radioUseCustom.Name = "radioUseCustom";
			this.radioUseCustom.Size = new System.Drawing.Size(88, 24);
			this.radioUseCustom.TabIndex = 2;
			this.radioUseCustom.CheckedChanged += new System.EventHandler(this.radioUseCustom_CheckedChanged);
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(8, 8);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(408, 23);
			this.labelMessage.TabIndex = 0;
			// 
			// checkBoxOnlyShowWithShift
			// 
			this.checkBoxOnlyShowWithShift.Location = new System.Drawing.Point(8, 88);
			this.checkBoxOnlyShowWithShift.Name = "checkBoxOnlyShowWithShift";
			this.checkBoxOnlyShowWithShift.Size = new System.Drawing.Size(408, 24);
			this.checkBoxOnlyShowWithShift.TabIndex = 5;
			this.checkBoxOnlyShowWithShift.Text = "shiftCheckbox";
			// 
			// browsebutton
			// 
			this.browsebutton.Location = new System.Drawing.Point(336, 56);
			this.browsebutton.Name = "browsebutton";
			this.browsebutton.TabIndex = 4;
			this.browsebutton.Text = "browsebutton";
			this.browsebutton.Click += new System.EventHandler(this.browsebutton_Click);
			// 
			// FormView
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(416, 148);
			this.Controls.Add(this.browsebutton);
			this.Controls.Add(this.checkBoxOnlyShowWithShift);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.textCustomPath);
			this.Controls.Add(this.radioUseCustom);
			this.Controls.Add(this.radioUseWinDefault);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Name = "FormView";
			this.Load += new System.EventHandler(this.FormView_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Runs on Load, so it replaces any Message, UsingCustomMessage or UsingDefaultMessage text
		/// that a caller set before the form was shown.
		/// </summary>
		private void FormView_Load(object sender, EventArgs e)
		{
			this.buttonOK.Text = ResourceStrings.GetString("buttonOK");	
			this.buttonCancel.Text = ResourceStrings.GetString("buttonCancel");	
			this.buttonHelp.Text = ResourceStrings.GetString("buttonHelp");	

            this.browsebutton.Text = ResourceStrings.GetString("FormGetLatestVersion_buttonBrowse"); // reuse "Browse" string
			this.checkBoxOnlyShowWithShift.Text = ResourceStrings.GetString("checkBoxOnlyShowWithShift");
			this.labelMessage.Text = ResourceStrings.GetString("FormView_MainMessage");
			this.radioUseCustom.Text = ResourceStrings.GetString("FormView_RadioCustom");
			this.radioUseWinDefault.Text = ResourceStrings.GetString("FormView_RadioWinDefault");
		}


		/// <summary>
		/// The two radio buttons share one container, so they exclude each other. Switching
		/// selection fires this handler for both checking and unchecking radioUseCustom, which
		/// keeps the path controls enabled only while the custom option is chosen.
		/// </summary>
		private void radioUseCustom_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioUseCustom.Checked)
			{
				this.textCustomPath.Enabled = true;
				this.browsebutton.Enabled = true;
			}
			else
			{
				this.textCustomPath.Enabled = false;
				this.browsebutton.Enabled = false;
			}
		}		

		private void browsebutton_Click(object sender, System.EventArgs e)
		{
			// FilterIndex is one-based, so 1 selects the first filter in the resource string.
			// RestoreDirectory puts the process's current directory back after the dialog closes.
			OpenFileDialog fileDialog = new OpenFileDialog();
			fileDialog.InitialDirectory = "c:\\" ;
			fileDialog.Title = ResourceStrings.GetString("FormView_Browse_Title");	
			fileDialog.Filter = ResourceStrings.GetString("FormView_Browse_Types");	
			fileDialog.FilterIndex = 1 ;
			fileDialog.RestoreDirectory = true ;			
			// The path is replaced only on OK with a non-empty name. Otherwise the existing text
			// is kept.
			if (fileDialog.ShowDialog() == DialogResult.OK)
			{		
				if(fileDialog.FileName != null && fileDialog.FileName.Length > 0) 
				{
					textCustomPath.Text = fileDialog.FileName;
				}
			}
            fileDialog.Dispose();
        }

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.View);
		}

		/// <summary>
		/// CustomViewer is returned even when the default viewer is chosen, so callers should check
		/// UseDefaultViewer first. HideControlsForIDE is never part of the output.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			// A new table is built on each call from the controls' current values, so edits to the
			// returned table do not reach the form. Call this after ShowDialog returns, not after
			// Dispose.
			Hashtable results = new Hashtable();
			results[VaultClientPresentationLib.FormView.Properties.CustomViewer] = CustomViewer;
			results[VaultClientPresentationLib.FormView.Properties.OnlyShowWithShift] = OnlyShowWithShift;
			results[VaultClientPresentationLib.FormView.Properties.UseDefaultViewer] = UseDefaultViewer;

			return results;
		}		
	}
}
