/*
 * Shows a read-only list of a work item's comments, with each row keeping its comment in Tag.
 * Selecting a row puts that comment's text, with line breaks normalized by FormatContent, into the
 * lower box. The constructor selects the first row so its text shows on open, and the title
 * carries the count.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Read-only list of the comments of a work item: one row per comment (date, poster, subject),
	/// the text of the selected comment below.
	/// </summary>
	public class FormBugComments : FormDialogBase_Fixed
	{
		private System.ComponentModel.IContainer components = null;
		private ListView listViewComments;
		private ColumnHeader columnPosted;
		private ColumnHeader columnUser;
		private ColumnHeader columnSubject;
		private TextBox textBoxContent;
		private Button buttonClose;

		private MantisItemComment[] _comments;

		/// <summary>
		/// Shows comments in the order given; the first one is selected. Null shows none.
		/// </summary>
		public FormBugComments(MantisItemComment[] comments)
		{
			InitializeComponent();
			// Null becomes an empty array, so the loop and the title ("Comments (0)") still work.
			_comments = (comments == null) ? new MantisItemComment[0] : comments;

			listViewComments.BeginUpdate();
			foreach (MantisItemComment c in _comments)
			{
				ListViewItem lvi = new ListViewItem(c.Posted.ToString());
				lvi.SubItems.Add(c.UserLogin);
				lvi.SubItems.Add(c.Subject);
				lvi.Tag = c;
				listViewComments.Items.Add(lvi);
			}
			listViewComments.EndUpdate();

			this.Text = string.Format("Comments ({0})", _comments.Length);
			if (listViewComments.Items.Count > 0)
			{
				// Setting Selected raises SelectedIndexChanged, which fills the text box; with no
				// rows the box stays empty.
				listViewComments.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// The comment text with its line breaks made to the text box's ones.
		/// </summary>
		internal static string FormatContent(MantisItemComment c)
		{
			if (c == null || c.Content == null)
			{
				return String.Empty;
			}
			// CRLF pairs become LF first so they are not doubled: "a\r\nb\nc" becomes "a\nb\nc".
			// Each LF then becomes Environment.NewLine, giving "a\r\nb\r\nc" on Windows, while a
			// lone CR is left as it is.
			StringBuilder sb = new StringBuilder(c.Content.Replace("\r\n", "\n"));
			sb.Replace("\n", Environment.NewLine);
			return sb.ToString();
		}

		private void listViewComments_SelectedIndexChanged(object sender, EventArgs e)
		{
			MantisItemComment c = null;
			if (listViewComments.SelectedItems.Count > 0)
			{
				c = (MantisItemComment)listViewComments.SelectedItems[0].Tag;
			}
			textBoxContent.Text = FormatContent(c);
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
			this.listViewComments = new ListView();
			this.columnPosted = new ColumnHeader();
			this.columnUser = new ColumnHeader();
			this.columnSubject = new ColumnHeader();
			this.textBoxContent = new TextBox();
			this.buttonClose = new Button();
			this.SuspendLayout();
			// 
			// listViewComments
			// 
			this.listViewComments.Columns.AddRange(new ColumnHeader[] { this.columnPosted, this.columnUser, this.columnSubject });
			this.listViewComments.FullRowSelect = true;
			this.listViewComments.HideSelection = false;
			this.listViewComments.Location = new Point(8, 8);
			this.listViewComments.MultiSelect = false;
			this.listViewComments.Name = "listViewComments";
			this.listViewComments.Size = new Size(560, 160);
			this.listViewComments.TabIndex = 0;
			this.listViewComments.View = View.Details;
			this.listViewComments.SelectedIndexChanged += new EventHandler(this.listViewComments_SelectedIndexChanged);
			this.columnPosted.Text = "Posted";
			this.columnPosted.Width = 130;
			this.columnUser.Text = "User";
			this.columnUser.Width = 110;
			this.columnSubject.Text = "Subject";
			this.columnSubject.Width = 300;
			// 
			// textBoxContent
			// 
			this.textBoxContent.Location = new Point(8, 176);
			this.textBoxContent.Multiline = true;
			this.textBoxContent.Name = "textBoxContent";
			this.textBoxContent.ReadOnly = true;
			this.textBoxContent.ScrollBars = ScrollBars.Vertical;
			this.textBoxContent.Size = new Size(560, 200);
			this.textBoxContent.TabIndex = 1;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.Location = new Point(493, 386);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(75, 23);
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			// 
			// FormBugComments
			// 
			this.AcceptButton = this.buttonClose;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(576, 417);
			this.Controls.Add(this.listViewComments);
			this.Controls.Add(this.textBoxContent);
			this.Controls.Add(this.buttonClose);
			this.Name = "FormBugComments";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
