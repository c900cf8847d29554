/*
 * Sets the captions from the prompt type, lays out the controls, and keeps the dialog open until
 * OK finds a non-blank trimmed entry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks the query editor's user for a line of text (the name of a query to save). OK is
	/// accepted only with a non-blank entry; Input is the trimmed entry.
	/// </summary>
	public class FormQueryControlPrompt : FormDialogBase_Fixed
	{
		private System.ComponentModel.IContainer components = null;
		private Label labelPrompt;
		private TextBox textBoxInput;
		private Button buttonOK;
		private Button buttonCancel;

		public FormQueryControlPrompt(QueryPromptType type)
		{
			InitializeComponent();
			// Only SaveQueryName sets the title and label; any other type leaves them as
			// InitializeComponent left them.
			switch (type)
			{
				case QueryPromptType.SaveQueryName:
					this.Text = "Save Query";
					labelPrompt.Text = "Query name:";
					break;
			}
		}

		/// <summary>
		/// The text entered, trimmed.
		/// </summary>
		public string Input
		{
			get { return textBoxInput.Text.Trim(); }
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// An empty or all-space entry keeps the dialog open and puts focus back in the box.
			if (Input.Length == 0)
			{
				MessageBox.Show(this, "Enter a name.", Brander.CompanyWithProductName);
				textBoxInput.Focus();
				return;
			}
			// The OK button has no DialogResult of its own, so it is set here, while Cancel closes
			// through its DialogResult property.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelPrompt = new Label();
			this.textBoxInput = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelPrompt.AutoSize = true;
			this.labelPrompt.Location = new Point(8, 12);
			this.labelPrompt.Name = "labelPrompt";
			this.textBoxInput.Location = new Point(8, 32);
			this.textBoxInput.Name = "textBoxInput";
			this.textBoxInput.Size = new Size(296, 20);
			this.textBoxInput.TabIndex = 0;
			this.buttonOK.Location = new Point(148, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(229, 64);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(312, 96);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.textBoxInput);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Name = "FormQueryControlPrompt";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
