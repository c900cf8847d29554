using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The blame window (View > Blame): each line of a repository file's current version with
	/// the version and user that last changed it, as the server's Blame gives them. Selected
	/// lines go to the line history window (the versions that changed them, with diff).
	/// </summary>
	public class FormBlame : FormDialogBase_Sizeable
	{
		private GUIClientInstance _gci;
		private VaultClientFile _file;

		private Label labelPath;
		private ListView listViewLines;
		private Button buttonLineHistory;
		private Button buttonRefresh;
		private Button buttonClose;

		/// <summary>The blame window of file (a VaultClientFile of the active repository).</summary>
		public FormBlame(GUIClientInstance gci, VaultClientFile file)
		{
			_gci = gci;
			_file = file;

			labelPath = new Label();
			labelPath.Text = String.Format("Blame of {0}, version {1}:", file.FullPath, file.Version);
			labelPath.SetBounds(12, 9, 720, 18);
			labelPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listViewLines = new ListView();
			listViewLines.View = View.Details;
			listViewLines.FullRowSelect = true;
			listViewLines.MultiSelect = true;
			listViewLines.HideSelection = false;
			listViewLines.Font = new Font(FontFamily.GenericMonospace, 9f);
			listViewLines.SetBounds(12, 30, 720, 390);
			listViewLines.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewLines.Columns.Add("Line", 50, HorizontalAlignment.Right);
			listViewLines.Columns.Add("Version", 55, HorizontalAlignment.Right);
			listViewLines.Columns.Add("User", 80, HorizontalAlignment.Left);
			listViewLines.Columns.Add("Text", 510, HorizontalAlignment.Left);
			listViewLines.SelectedIndexChanged += new EventHandler(listViewLines_SelectedIndexChanged);

			buttonLineHistory = NewButton("Line &History...", 12, new EventHandler(buttonLineHistory_Click));
			buttonLineHistory.Width = 100;
			buttonRefresh = NewButton("&Refresh", 118, new EventHandler(buttonRefresh_Click));
			buttonClose = NewButton("Close", 657, null);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;

			Text = "Blame";
			ClientSize = new Size(744, 465);
			MinimumSize = new Size(500, 250);
			CancelButton = buttonClose;
			Controls.AddRange(new Control[] { labelPath, listViewLines, buttonLineHistory, buttonRefresh, buttonClose });
			Load += new EventHandler(buttonRefresh_Click);
		}

		private Button NewButton(string strText, int x, EventHandler click)
		{
			Button button = new Button();
			button.Text = strText;
			button.SetBounds(x, 430, 75, 23);
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			if (click != null)
			{
				button.Click += click;
			}
			return button;
		}

		/// <summary>
		/// The rows of the blame of file at its version: one per line (1-based number, the version
		/// and user that last changed it, its text), the text read from that version got into
		/// strFolder.
		/// </summary>
		public static ListViewItem[] MakeRows(ClientInstance ci, VaultClientFile file, string strFolder)
		{
			VaultBlameNode[] nodes = ci.Blame(file.FullPath, 0, file.Version);
			ci.GetByDisplayVersionToNonWorkingFolder(file, MakeWritableType.Never, SetFileTimeType.Current, file.Parent.FullPath, strFolder, null);
			FileLine[] lines = new FileOfLines(Path.Combine(strFolder, file.Name)).m_lines;

			System.Collections.ArrayList alRows = new System.Collections.ArrayList();
			foreach (VaultBlameNode node in nodes)
			{
				for (int i = node.FirstLine; i < node.FirstLine + node.CountLines && i < lines.Length; i++)
				{
					// as the web client shows it: an origin older than the versions asked for has no version or user
					bool bKnown = (node.OriginatingVersion != 0);
					ListViewItem row = new ListViewItem(new string[] {
						(i + 1).ToString(),
						bKnown ? node.OriginatingVersion.ToString() : string.Empty,
						bKnown ? node.UserName : string.Empty,
						lines[i].m_text.Replace("\t", "    ") });
					row.Tag = node;
					alRows.Add(row);
				}
			}
			return (ListViewItem[])alRows.ToArray(typeof(ListViewItem));
		}

		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			string strFolder = Path.Combine(Path.GetTempPath(), "blame-" + Guid.NewGuid().ToString("N"));
			Cursor = Cursors.WaitCursor;
			listViewLines.BeginUpdate();
			try
			{
				listViewLines.Items.Clear();
				listViewLines.Items.AddRange(MakeRows(_gci.ClientInstance, _file, strFolder));
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			finally
			{
				listViewLines.EndUpdate();
				Cursor = Cursors.Default;
				try
				{
					if (Directory.Exists(strFolder))
					{
						Directory.Delete(strFolder, true);
					}
				}
				catch (IOException)
				{
				}
			}
			listViewLines_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void listViewLines_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonLineHistory.Enabled = (listViewLines.SelectedIndices.Count > 0);
		}

		/// <summary>The line history of the selected lines (from the first to the last selected).</summary>
		private void buttonLineHistory_Click(object sender, EventArgs e)
		{
			if (listViewLines.SelectedIndices.Count == 0)
			{
				return;
			}
			int nFirst = int.MaxValue, nLast = -1;
			foreach (int n in listViewLines.SelectedIndices)
			{
				nFirst = Math.Min(nFirst, n);
				nLast = Math.Max(nLast, n);
			}
			using (FormLineHistory form = new FormLineHistory(_gci, _file, nFirst, nLast, listViewLines.Items.Count))
			{
				_gci.ShowModalDialog(form, this);
			}
		}
	}
}
