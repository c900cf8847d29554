/*
 * Lets a user edit HTML markup in a monospaced, unwrapped multiline box whose OK and Cancel
 * buttons set the dialog result; HTMLText reads and writes that box and turns null into an empty
 * string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientUILib.Framework2_0Components
{
	/// <summary>
	/// Dialog of WebBrowserEdit's HTML source button: the body's markup in a plain text box.
	/// </summary>
	public class FormWebBrowserEditHTML : Form
	{
		private TextBox textHTML;
		private Button buttonOK;
		private Button buttonCancel;

		public FormWebBrowserEditHTML()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The markup being edited.
		/// </summary>
		public string HTMLText
		{
			get { return textHTML.Text; }
			set { textHTML.Text = (value == null) ? string.Empty : value; }
		}

		private void InitializeComponent()
		{
			this.textHTML = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.textHTML.AcceptsReturn = true;
			this.textHTML.AcceptsTab = true;
			this.textHTML.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textHTML.Font = new Font(FontFamily.GenericMonospace, 9F);
			this.textHTML.Location = new Point(12, 12);
			this.textHTML.Multiline = true;
			this.textHTML.ScrollBars = ScrollBars.Both;
			this.textHTML.Size = new Size(496, 300);
			this.textHTML.WordWrap = false;

			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(352, 322);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(433, 322);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";

			// No AcceptButton: Enter starts a new line in the markup.
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(520, 357);
			this.Controls.AddRange(new Control[] { this.textHTML, this.buttonOK, this.buttonCancel });
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edit HTML Source";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
