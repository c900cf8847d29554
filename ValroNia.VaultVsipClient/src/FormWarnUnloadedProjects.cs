/*
 * Shows a fixed warning about unloaded projects with OK and Cancel buttons. The caller learns the
 * choice only through the dialog result, with Enter mapped to OK and Escape to Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Warns, before the bindings dialog opens, that the solution has unloaded projects whose
	/// bindings cannot be shown or changed. OK goes on to the bindings dialog; Cancel stops the
	/// command.
	/// </summary>
	internal class FormWarnUnloadedProjects : Form
	{
		private Label labelWarning;
		private Button buttonOK;
		private Button buttonCancel;

		public FormWarnUnloadedProjects()
		{
			InitializeComponent();
			this.Text = Brander.CompanyWithProductName;
		}

		private void InitializeComponent()
		{
			this.labelWarning = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelWarning
			// 
			this.labelWarning.Location = new Point(12, 12);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new Size(360, 60);
			this.labelWarning.Text = "This solution contains projects that are not loaded. Their source control bindings will not be shown and cannot be changed until they are loaded.\n\nContinue?";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(216, 84);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(297, 84);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormWarnUnloadedProjects
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(384, 119);
			this.Controls.Add(this.labelWarning);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormWarnUnloadedProjects";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
