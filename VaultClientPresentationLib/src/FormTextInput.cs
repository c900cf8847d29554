/*
 * Builds the whole dialog in code: the constructor creates and places the controls, wires the text
 * box's TextChanged to the handler that enables or disables OK, and runs that handler once. No
 * click code is needed, because OK and Cancel carry their own DialogResult values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks for one line of text under a prompt. With bRequired, OK stays disabled while the text is
	/// blank.
	/// </summary>
	public class FormTextInput : FormDialogBase
	{
		private Label labelPrompt;
		private TextBox textBoxInput;
		private Button buttonOK;
		private Button buttonCancel;
		/// <summary>
		/// Fixed at construction; when false, OK is always enabled.
		/// </summary>
		private bool _bRequired;

		public FormTextInput(string strTitle, string strPrompt, bool bRequired)
		{
			_bRequired = bRequired;

			labelPrompt = new Label();
			labelPrompt.Text = strPrompt;
			labelPrompt.SetBounds(12, 12, 360, 32);

			textBoxInput = new TextBox();
			textBoxInput.SetBounds(12, 48, 360, 20);
			textBoxInput.TextChanged += new EventHandler(textBoxInput_TextChanged);

			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(216, 80, 75, 23);

			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(297, 80, 75, 23);

			Text = strTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(384, 114);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { labelPrompt, textBoxInput, buttonOK, buttonCancel });

			// TextChanged has not fired yet, so this call sets OK's starting state: disabled when
			// the input is required and the box is empty.
			textBoxInput_TextChanged(this, EventArgs.Empty);
		}

		/// <summary>The text typed, without leading and trailing blanks.</summary>
		public string Input
		{
			get { return textBoxInput.Text.Trim(); }
			// Stored untrimmed; a changed value raises TextChanged, which refreshes OK.
			set { textBoxInput.Text = value; }
		}

		private void textBoxInput_TextChanged(object sender, EventArgs e)
		{
			// The text is trimmed first, so with _bRequired true, an entry of "   " disables OK.
			buttonOK.Enabled = !_bRequired || textBoxInput.Text.Trim().Length > 0;
		}
	}
}
