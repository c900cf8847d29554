/*
 * Lets the user name and describe an image before attaching it, showing the image scaled to fit
 * the picture box. The constructor preloads whatever image the clipboard holds, and a caller can
 * replace it through AttachmentImage. Unlike Cancel, OK has no DialogResult of its own. Its click
 * handler sets DialogResult.OK only when there is an image and a non-blank name, so after a failed
 * check both the button and the Enter key leave the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Attaches an image (by default the one on the clipboard) under a file name, with a description.
	/// </summary>
	public class FormAddImageAttachment : FormDialogBase_Fixed
	{
		private PictureBox pictureBox;
		private Label labelFilename;
		private TextBox textBoxFilename;
		private Label labelDescription;
		private TextBox textBoxDescription;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>The dialog for the clipboard's image (if it holds one).</summary>
		public FormAddImageAttachment()
		{
			pictureBox = new PictureBox();
			labelFilename = new Label();
			textBoxFilename = new TextBox();
			labelDescription = new Label();
			textBoxDescription = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			pictureBox.SetBounds(12, 12, 411, 200);
			pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox.BorderStyle = BorderStyle.FixedSingle;
			labelFilename.SetBounds(12, 222, 90, 20);
			labelFilename.Text = "File name:";
			textBoxFilename.SetBounds(110, 220, 313, 20);
			// Starts as "image", so OK passes the name check without the user typing one.
			textBoxFilename.Text = "image";
			labelDescription.SetBounds(12, 250, 90, 20);
			labelDescription.Text = "Description:";
			textBoxDescription.SetBounds(110, 248, 313, 20);
			buttonOK.SetBounds(267, 280, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.SetBounds(348, 280, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(435, 315);
			Controls.AddRange(new Control[] { pictureBox, labelFilename, textBoxFilename, labelDescription, textBoxDescription, buttonOK, buttonCancel });
			Text = "Add Image Attachment";
			ResumeLayout(false);
			// With no image on the clipboard the box stays empty, and OK refuses to close until
			// AttachmentImage is set.
			if (Clipboard.ContainsImage())
			{
				pictureBox.Image = Clipboard.GetImage();
			}
		}

		/// <summary>The image attached.</summary>
		public Image AttachmentImage
		{
			get { return pictureBox.Image; }
			set { pictureBox.Image = value; }
		}

		/// <summary>The attachment's file name (without extension).</summary>
		public string Filename
		{
			// Trimmed on read, so "  shot " yields "shot", and a name made only of spaces counts
			// as empty in the OK check; the setter stores the text untrimmed.
			get { return textBoxFilename.Text.Trim(); }
			set { textBoxFilename.Text = value; }
		}

		/// <summary>The attachment's description.</summary>
		public string Description
		{
			get { return textBoxDescription.Text; }
			set { textBoxDescription.Text = value; }
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (pictureBox.Image == null || Filename.Length == 0)
			{
				MessageBox.Show(this, "There is no image, or no file name.", Text);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
