using System;
using System.Drawing;
using System.Windows.Forms;

using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Asks what to do when a bound solution or project is not in the working folder of its
	/// repository folder: work offline, locate the folder in the repository, or remove the
	/// binding. Closing the dialog means working offline.
	/// </summary>
	internal class FormBadWorkingFolder : Form
	{
		public enum EOptionChosen
		{
			WorkOffline,
			LocateInRepository,
			PermanentlyRemoveBinding
		}

		private Label labelMessage;
		private Button buttonLocate;
		private Button buttonOffline;
		private Button buttonUnbind;
		private EOptionChosen _optionChosen = EOptionChosen.WorkOffline;

		public FormBadWorkingFolder(ControlledSolutionOrProject csop)
		{
			InitializeComponent();
			this.Text = Brander.CompanyWithProductName;
			this.labelMessage.Text = string.Format(
				"{0} is bound to {1}, but its folder ({2}) is not the working folder of its repository folder.\n\n" +
				"Locate its folder in the repository, work offline, or permanently remove its source control binding.",
				System.IO.Path.GetFileName(csop.FilePath), csop.Repository.Server, csop.DiskFolderPath);
		}

		/// <summary>
		/// The choice the user made the last time the dialog was shown.
		/// </summary>
		public EOptionChosen OptionChosen
		{
			get { return _optionChosen; }
		}

		/// <summary>
		/// Removes the choice to unbind (a project of a bound solution keeps its binding).
		/// </summary>
		public void HideUnbind()
		{
			buttonUnbind.Visible = false;
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.buttonLocate = new Button();
			this.buttonOffline = new Button();
			this.buttonUnbind = new Button();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new Point(12, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new Size(420, 80);
			// 
			// buttonLocate
			// 
			this.buttonLocate.Location = new Point(12, 100);
			this.buttonLocate.Name = "buttonLocate";
			this.buttonLocate.Size = new Size(136, 23);
			this.buttonLocate.Text = "&Locate in Repository";
			this.buttonLocate.Click += new EventHandler(this.buttonLocate_Click);
			// 
			// buttonOffline
			// 
			this.buttonOffline.DialogResult = DialogResult.Cancel;
			this.buttonOffline.Location = new Point(154, 100);
			this.buttonOffline.Name = "buttonOffline";
			this.buttonOffline.Size = new Size(136, 23);
			this.buttonOffline.Text = "Work &Offline";
			this.buttonOffline.Click += new EventHandler(this.buttonOffline_Click);
			// 
			// buttonUnbind
			// 
			this.buttonUnbind.Location = new Point(296, 100);
			this.buttonUnbind.Name = "buttonUnbind";
			this.buttonUnbind.Size = new Size(136, 23);
			this.buttonUnbind.Text = "&Remove Binding";
			this.buttonUnbind.Click += new EventHandler(this.buttonUnbind_Click);
			// 
			// FormBadWorkingFolder
			// 
			this.AcceptButton = this.buttonLocate;
			this.CancelButton = this.buttonOffline;
			this.ClientSize = new Size(444, 135);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.buttonLocate);
			this.Controls.Add(this.buttonOffline);
			this.Controls.Add(this.buttonUnbind);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormBadWorkingFolder";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormClosing += new FormClosingEventHandler(this.FormBadWorkingFolder_FormClosing);
			this.ResumeLayout(false);
		}

		private void Choose(EOptionChosen option, DialogResult result)
		{
			_optionChosen = option;
			this.DialogResult = result;
		}

		private void buttonLocate_Click(object sender, EventArgs e)
		{
			Choose(EOptionChosen.LocateInRepository, DialogResult.OK);
		}

		private void buttonOffline_Click(object sender, EventArgs e)
		{
			Choose(EOptionChosen.WorkOffline, DialogResult.Cancel);
		}

		private void buttonUnbind_Click(object sender, EventArgs e)
		{
			Choose(EOptionChosen.PermanentlyRemoveBinding, DialogResult.OK);
		}

		/// <summary>
		/// Closing the dialog any other way than by a button means working offline.
		/// </summary>
		private void FormBadWorkingFolder_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
				_optionChosen = EOptionChosen.WorkOffline;
		}
	}
}
