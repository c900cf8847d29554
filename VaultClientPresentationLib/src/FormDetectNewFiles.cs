using System;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientUILib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lists, through an AddFileExplorer in working folder mode, the files in the working folders
	/// under a repository folder that the repository lacks; the folders and files the user checks
	/// become pending adds (PendingItems).
	/// </summary>
	public class FormDetectNewFiles : FormDialogBase_Sizeable
	{
		private AddFileExplorer addFileExplorer;
		private SortedListView listViewPending;
		private Label labelPending;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the working folders of folder (which must have one).
		/// </summary>
		public FormDetectNewFiles(ClientInstance ci, VaultClientFolder folder) : this(ci, folder, true)
		{
		}

		/// <summary>
		/// Without bWorkingFolderMode the dialog of Add Files: the explorer shows the disk's folders, and
		/// the folders and files checked there are to be added under folder.
		/// </summary>
		public FormDetectNewFiles(ClientInstance ci, VaultClientFolder folder, bool bWorkingFolderMode)
		{
			addFileExplorer = new AddFileExplorer();
			listViewPending = new SortedListView();
			labelPending = new Label();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			addFileExplorer.SetBounds(8, 8, 584, 260);
			addFileExplorer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			labelPending.SetBounds(8, 274, 584, 16);
			labelPending.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			labelPending.Text = "Files to add:";
			listViewPending.SetBounds(8, 292, 584, 120);
			listViewPending.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewPending.View = View.Details;
			listViewPending.FullRowSelect = true;
			listViewPending.Columns.Add("File", 250, HorizontalAlignment.Left);
			listViewPending.Columns.Add("Properties", 100, HorizontalAlignment.Left);
			listViewPending.Columns.Add("Repository Path", 230, HorizontalAlignment.Left);
			buttonOK.SetBounds(436, 420, 75, 23);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(517, 420, 75, 23);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(600, 451);
			Controls.AddRange(new Control[] { addFileExplorer, labelPending, listViewPending, buttonOK, buttonCancel });
			Text = (bWorkingFolderMode ? "Detect New Files in " : "Add Files to ") + folder.FullPath;
			ResumeLayout(false);

			addFileExplorer.clientInstance = ci;
			if (ci.TreeCache.RepositoryOptions != null)
			{
				addFileExplorer.FileExclusionList = ci.TreeCache.RepositoryOptions.FileExclusionList;
				addFileExplorer.FolderExclusionList = ci.TreeCache.RepositoryOptions.FolderExclusionList;
			}
			addFileExplorer.RootVaultFolder = folder;
			addFileExplorer.WorkingFolderMode = bWorkingFolderMode;
			addFileExplorer.PendingListView = listViewPending;
			addFileExplorer.FillRootDirectoryTree();
			// The folder tags only serve to build the tree; afterwards the tree view keeps each
			// node's previous check state in its tag.
			ClearTags(addFileExplorer.TreeViewFolders.Nodes);
			if (addFileExplorer.TreeViewFolders.Nodes.Count > 0)
			{
				// Gives every folder its (empty) check box.
				foreach (TreeNode node in addFileExplorer.TreeViewFolders.Nodes)
				{
					addFileExplorer.TreeViewFolders.SetChecked(node, TriStateTreeView.CheckState.Unchecked);
				}
				// Shows the new files of the folder itself at once.
				addFileExplorer.TreeViewFolders.SelectedNode = addFileExplorer.TreeViewFolders.Nodes[0];
			}
		}

		/// <summary>
		/// The explorer the dialog shows.
		/// </summary>
		public AddFileExplorer Explorer
		{
			get { return addFileExplorer; }
		}

		/// <summary>
		/// The adds the user chose (ChangeSetItem_AddFile items).
		/// </summary>
		public ChangeSetItemColl PendingItems
		{
			get
			{
				ChangeSetItemColl items = new ChangeSetItemColl();
				foreach (ListViewItem li in listViewPending.Items)
				{
					items.Add((ChangeSetItem)li.Tag);
				}
				return items;
			}
		}

		private static void ClearTags(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				node.Tag = null;
				ClearTags(node.Nodes);
			}
		}
	}
}
