using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The check in (or commit) dialog: the pending items to send, each with a check box, the
	/// change set comment, whether to keep the files checked out, and the bugs the commit
	/// fixes (their IDs, whether to mark them fixed and whether to add the comment to them). The
	/// bug entries of the last commit are shown again. The caller reads the choices after OK.
	/// </summary>
	internal class FormCheckInCommit : Form
	{
		private Label labelItems;
		protected ListView listViewItems;
		private ColumnHeader columnName;
		private ColumnHeader columnChange;
		private ColumnHeader columnPath;
		private Panel panelComment;
		private Label labelComment;
		protected TextBox textBoxComment;
		private CheckBox checkBoxKeepCheckedOut;
		protected Panel panelBugTracking;
		private GroupBox groupBoxBugs;
		private Label labelBugIDs;
		private TextBox textBoxBugIDs;
		private CheckBox checkBoxMarkCompleted;
		private CheckBox checkBoxAddComment;
		private Panel panelButtons;
		private Button buttonOK;
		private Button buttonCancel;

		private ChangeSetItemColl _items;
		private readonly SolutionNodeSelection _selection;
		private readonly ICheckInFilter _filter;

		/// <summary>
		/// Offers every pending item of the solution.
		/// </summary>
		public FormCheckInCommit(CommitTitleStyle style)
			: this(Vault.Instance.GetSolutionSpecificInternalChangeSet(), style)
		{
		}

		/// <summary>
		/// Offers the given pending items.
		/// </summary>
		public FormCheckInCommit(ChangeSetItemColl csis, CommitTitleStyle style)
		{
			_items = csis;
			Init(style);
		}

		/// <summary>
		/// Offers the pending items that belong to the Solution Explorer selection, as the filter
		/// finds them when the dialog opens.
		/// </summary>
		public FormCheckInCommit(SolutionNodeSelection selection, ICheckInFilter filter, CommitTitleStyle style)
		{
			_selection = selection;
			_filter = filter;
			Init(style);
		}

		private void Init(CommitTitleStyle style)
		{
			InitializeComponent();
			string strAction = (style == CommitTitleStyle.CheckIn) ? "Check In" : "Commit";
			this.Text = strAction + " - " + Brander.ShortProductName;
			this.buttonOK.Text = strAction;

			ClientInstance ci = Vault.Instance.CI;
			if (ci != null)
			{
				textBoxComment.Text = ci.TreeCache.ChangeSetComment;
				LoadBugInfo(ci.TreeCache);
			}
		}

		#region What the caller reads

		/// <summary>
		/// The comment the change set is committed with (and kept as pending when the dialog is
		/// cancelled).
		/// </summary>
		public virtual string ChangesetComment
		{
			get { return textBoxComment.Text.Trim(); }
		}

		/// <summary>
		/// The bug IDs as the user typed them.
		/// </summary>
		public virtual string BugListText
		{
			get { return textBoxBugIDs.Text.Trim(); }
		}

		/// <summary>
		/// The bug IDs typed (separated by commas, semicolons or spaces); IDs that are not
		/// numbers are left out (OK is refused while there are any).
		/// </summary>
		public virtual List<int> BugIDs
		{
			get
			{
				List<int> ids;
				ParseBugIDs(textBoxBugIDs.Text, out ids);
				return ids;
			}
		}

		public bool MarkBugCompleted
		{
			get { return checkBoxMarkCompleted.Checked; }
		}

		public bool AddBugComment
		{
			get { return checkBoxAddComment.Checked; }
		}

		public bool KeepCheckedOut
		{
			get { return checkBoxKeepCheckedOut.Checked; }
		}

		/// <summary>
		/// The items whose check box is ticked.
		/// </summary>
		public List<ChangeSetItem> GetCheckedItems()
		{
			List<ChangeSetItem> ret = new List<ChangeSetItem>();
			foreach (ListViewItem lvi in listViewItems.Items)
			{
				if (lvi.Checked)
					ret.Add((ChangeSetItem)lvi.Tag);
			}
			return ret;
		}

		#endregion

		/// <summary>
		/// True when every part of strText is a number; ids gets the numbers, each once.
		/// </summary>
		private static bool ParseBugIDs(string strText, out List<int> ids)
		{
			ids = new List<int>();
			bool bRet = true;
			foreach (string strPart in strText.Split(new char[] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int nID;
				if (Int32.TryParse(strPart.TrimStart('#'), out nID) && nID > 0)
				{
					if (!ids.Contains(nID))
						ids.Add(nID);
				}
				else
				{
					bRet = false;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Shows the bug entries kept by the last commit dialog (TreeCache.SetCommitDialogBugInfo).
		/// </summary>
		private void LoadBugInfo(TreeCache treeCache)
		{
			try
			{
				string strBugList;
				bool bMarkCompleted, bAddComment;
				if (treeCache.GetCommitDialogBugInfo(out strBugList, out bMarkCompleted, out bAddComment))
				{
					checkBoxMarkCompleted.Checked = bMarkCompleted;
					checkBoxAddComment.Checked = bAddComment;
					textBoxBugIDs.Text = strBugList;
				}
			}
			catch (IOException e)
			{
				Logger.Log.WriteLine_Urgent(e, "Reading the commit dialog's bug entries.");
			}
		}

		private void FillItems()
		{
			listViewItems.BeginUpdate();
			listViewItems.Items.Clear();
			if (_items != null)
			{
				foreach (ChangeSetItem item in _items)
				{
					if (item == null)
						continue;
					ListViewItem lvi = new ListViewItem(new string[] { item.DisplayName, item.TypeString, item.DisplayRepositoryPath });
					lvi.Tag = item;
					// A checked out file missing from disk cannot be sent.
					lvi.Checked = item.Type != ChangeSetItemType.CheckedOutMissing;
					listViewItems.Items.Add(lvi);
				}
			}
			listViewItems.EndUpdate();
			UpdateOK();
		}

		private void UpdateOK()
		{
			buttonOK.Enabled = listViewItems.CheckedItems.Count > 0;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_filter != null)
			{
				Cursor old = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					_filter.FilterDelegate(_selection, out _items);
				}
				finally
				{
					Cursor.Current = old;
				}
			}
			FillItems();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The bug IDs are checked only while their box is on the form (a derived form may
			// take it away).
			if (this.DialogResult == DialogResult.OK && groupBoxBugs.Parent != null)
			{
				List<int> ids;
				if (!ParseBugIDs(textBoxBugIDs.Text, out ids))
				{
					MessageBox.Show(this, "Bug IDs must be numbers, separated by commas.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					textBoxBugIDs.Focus();
					e.Cancel = true;
				}
			}
			if (!e.Cancel && _filter != null)
				_filter.Cancel();
			base.OnFormClosing(e);
		}

		private void listViewItems_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			UpdateOK();
		}

		private void InitializeComponent()
		{
			this.labelItems = new Label();
			this.listViewItems = new ListView();
			this.columnName = new ColumnHeader();
			this.columnChange = new ColumnHeader();
			this.columnPath = new ColumnHeader();
			this.panelComment = new Panel();
			this.labelComment = new Label();
			this.textBoxComment = new TextBox();
			this.checkBoxKeepCheckedOut = new CheckBox();
			this.panelBugTracking = new Panel();
			this.groupBoxBugs = new GroupBox();
			this.labelBugIDs = new Label();
			this.textBoxBugIDs = new TextBox();
			this.checkBoxMarkCompleted = new CheckBox();
			this.checkBoxAddComment = new CheckBox();
			this.panelButtons = new Panel();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.panelComment.SuspendLayout();
			this.panelBugTracking.SuspendLayout();
			this.groupBoxBugs.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelItems
			// 
			this.labelItems.Dock = DockStyle.Top;
			this.labelItems.Name = "labelItems";
			this.labelItems.Size = new Size(560, 20);
			this.labelItems.Text = "&Items:";
			this.labelItems.TextAlign = ContentAlignment.BottomLeft;
			// 
			// listViewItems
			// 
			this.listViewItems.CheckBoxes = true;
			this.listViewItems.Columns.AddRange(new ColumnHeader[] { this.columnName, this.columnChange, this.columnPath });
			this.listViewItems.Dock = DockStyle.Fill;
			this.listViewItems.FullRowSelect = true;
			this.listViewItems.HideSelection = false;
			this.listViewItems.Name = "listViewItems";
			this.listViewItems.View = View.Details;
			this.listViewItems.ItemChecked += new ItemCheckedEventHandler(this.listViewItems_ItemChecked);
			this.columnName.Text = "Name";
			this.columnName.Width = 150;
			this.columnChange.Text = "Change";
			this.columnChange.Width = 100;
			this.columnPath.Text = "Repository Path";
			this.columnPath.Width = 290;
			// 
			// panelComment
			// 
			this.panelComment.Controls.Add(this.labelComment);
			this.panelComment.Controls.Add(this.textBoxComment);
			this.panelComment.Controls.Add(this.checkBoxKeepCheckedOut);
			this.panelComment.Dock = DockStyle.Bottom;
			this.panelComment.Name = "panelComment";
			this.panelComment.Size = new Size(560, 120);
			this.labelComment.Location = new Point(0, 6);
			this.labelComment.Name = "labelComment";
			this.labelComment.Size = new Size(200, 16);
			this.labelComment.Text = "C&omment:";
			this.textBoxComment.AcceptsReturn = true;
			this.textBoxComment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxComment.Location = new Point(0, 24);
			this.textBoxComment.Multiline = true;
			this.textBoxComment.Name = "textBoxComment";
			this.textBoxComment.ScrollBars = ScrollBars.Vertical;
			this.textBoxComment.Size = new Size(560, 70);
			this.checkBoxKeepCheckedOut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.checkBoxKeepCheckedOut.Location = new Point(0, 98);
			this.checkBoxKeepCheckedOut.Name = "checkBoxKeepCheckedOut";
			this.checkBoxKeepCheckedOut.Size = new Size(300, 20);
			this.checkBoxKeepCheckedOut.Text = "&Keep files checked out";
			// 
			// panelBugTracking
			// 
			this.panelBugTracking.Controls.Add(this.groupBoxBugs);
			this.panelBugTracking.Dock = DockStyle.Bottom;
			this.panelBugTracking.Name = "panelBugTracking";
			this.panelBugTracking.Size = new Size(560, 80);
			// 
			// groupBoxBugs
			// 
			this.groupBoxBugs.Controls.Add(this.labelBugIDs);
			this.groupBoxBugs.Controls.Add(this.textBoxBugIDs);
			this.groupBoxBugs.Controls.Add(this.checkBoxMarkCompleted);
			this.groupBoxBugs.Controls.Add(this.checkBoxAddComment);
			this.groupBoxBugs.Dock = DockStyle.Fill;
			this.groupBoxBugs.Name = "groupBoxBugs";
			this.groupBoxBugs.Text = "Bug tracking";
			this.labelBugIDs.Location = new Point(8, 22);
			this.labelBugIDs.Name = "labelBugIDs";
			this.labelBugIDs.Size = new Size(60, 16);
			this.labelBugIDs.Text = "&Bug IDs:";
			this.textBoxBugIDs.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxBugIDs.Location = new Point(72, 19);
			this.textBoxBugIDs.Name = "textBoxBugIDs";
			this.textBoxBugIDs.Size = new Size(478, 20);
			this.checkBoxMarkCompleted.Location = new Point(72, 48);
			this.checkBoxMarkCompleted.Name = "checkBoxMarkCompleted";
			this.checkBoxMarkCompleted.Size = new Size(180, 20);
			this.checkBoxMarkCompleted.Text = "&Mark bugs fixed";
			this.checkBoxAddComment.Location = new Point(260, 48);
			this.checkBoxAddComment.Name = "checkBoxAddComment";
			this.checkBoxAddComment.Size = new Size(240, 20);
			this.checkBoxAddComment.Text = "&Add the comment to the bugs";
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new Size(560, 36);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(404, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(485, 8);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormCheckInCommit
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(584, 461);
			// Docked last to first: the buttons at the very bottom, the list filling what is left.
			this.Controls.Add(this.listViewItems);
			this.Controls.Add(this.labelItems);
			this.Controls.Add(this.panelComment);
			this.Controls.Add(this.panelBugTracking);
			this.Controls.Add(this.panelButtons);
			this.MinimizeBox = false;
			this.Name = "FormCheckInCommit";
			this.Padding = new Padding(12, 4, 12, 8);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.panelComment.ResumeLayout(false);
			this.panelComment.PerformLayout();
			this.groupBoxBugs.ResumeLayout(false);
			this.groupBoxBugs.PerformLayout();
			this.panelBugTracking.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
