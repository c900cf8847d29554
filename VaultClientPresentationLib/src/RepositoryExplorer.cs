using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientUILib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The repository explorer view: the folder tree of the active repository on the left, the
	/// files of the selected folder with their working folder status on the right.
	/// </summary>
	public class RepositoryExplorer : UserControl, IViewControl
	{
		/// <summary>
		/// What the user has selected: nothing, files in the file list, or a folder in the tree.
		/// </summary>
		public enum SelectionStateType
		{
			None,
			File,
			Folder
		}

		/// <summary>
		/// A snapshot of the explorer's selection, handed to the commands that act on it.
		/// </summary>
		public class RepositoryExplorerSelection
		{
			/// <summary>Files, folder or nothing.</summary>
			public SelectionStateType SelectionState = SelectionStateType.None;
			/// <summary>The folder selected in the tree (also set when files are selected: their folder).</summary>
			public VaultClientFolder SelectedFolder;
			/// <summary>The files selected in the file list; empty unless SelectionState is File.</summary>
			public VaultClientFile[] SelectedFiles = new VaultClientFile[0];
		}

		/// <summary>
		/// The file list's columns after Name, in display order: the option of Tools - Options
		/// (Display Columns) that shows each, and the file property (RepositoryExplorerFileProperties)
		/// that gives its header and values.
		/// </summary>
		private static readonly string[,] COLUMNS = new string[,] {
			{ "ShowColumn_RemoteVersion", "FileRemoteVersion" },
			{ "ShowColumn_Status", "Status" },
			{ "ShowColumn_LocalVersion", "FileLocalVersion" },
			{ "ShowColumn_Checkouts", "CheckOutUsers" },
			{ "ShowColumn_CheckoutLocation", "CheckoutLocations" },
			{ "ShowColumn_ModifiedDate", "ModifiedDate" },
			{ "ShowColumn_RemoteDate", "RemoteDate" },
			{ "ShowColumn_LocalDate", "LocalDate" },
			{ "ShowColumn_RemoteSize", "RemoteSize" },
			{ "ShowColumn_LocalSize", "LocalSize" },
			{ "ShowColumn_FileType", "Type" }
		};

		private ClientInstance _clientInstance;
		private SGTreeView _folderTree;
		private SortedListView _fileList;
		private Splitter _splitter;
		private SelectionStateType _selectionState = SelectionStateType.None;
		private bool _bAllowGhostedFolders = false;
		private bool _bContextMenuVisible = true;
		private bool _bEnableContextMenuShortcuts = true;
		private PropertyDescriptor[] _arShownColumns = new PropertyDescriptor[0];

		/// <summary>Raised whenever the selection changes between files, a folder and nothing.</summary>
		public event EventHandler SelectionStateChanged;

		/// <summary>Raised when a file of the list is double-clicked (the main window runs the
		/// double-click action of the options).</summary>
		public event EventHandler FileDoubleClick;

		/// <summary>
		/// An explorer over the repository tree of clientInstance; Populate fills it.
		/// </summary>
		public RepositoryExplorer(ClientInstance clientInstance)
		{
			_clientInstance = clientInstance;

			_folderTree = new SGTreeView();
			_folderTree.Dock = DockStyle.Left;
			_folderTree.Width = 250;
			_folderTree.HideSelection = false;
			_folderTree.PathSeparator = "/";
			_folderTree.Name = "FolderTree";
			_folderTree.BeforeExpand += new TreeViewCancelEventHandler(FolderTree_BeforeExpand);
			_folderTree.AfterSelect += new TreeViewEventHandler(FolderTree_AfterSelect);
			_folderTree.MouseDown += new MouseEventHandler(FolderTree_MouseDown);
			// filled by the window showing the explorer when they open (ContextMenuVisible false: none)
			_folderTree.ContextMenu = new ContextMenu();

			_splitter = new Splitter();
			_splitter.Dock = DockStyle.Left;

			_fileList = new SortedListView();
			_fileList.Dock = DockStyle.Fill;
			_fileList.View = View.Details;
			_fileList.FullRowSelect = true;
			_fileList.HideSelection = false;
			_fileList.Name = "FileList";
			ApplyUserOptions();
			_fileList.SelectedIndexChanged += new EventHandler(FileList_SelectedIndexChanged);
			_fileList.DoubleClick += new EventHandler(FileList_DoubleClick);
			_fileList.ContextMenu = new ContextMenu();

			Controls.Add(_fileList);
			Controls.Add(_splitter);
			Controls.Add(_folderTree);
		}

		/// <summary>The folder tree.</summary>
		public SGTreeView FolderTree
		{
			get { return _folderTree; }
		}

		/// <summary>The file list of the selected folder.</summary>
		public SortedListView FileList
		{
			get { return _fileList; }
		}

		/// <summary>Whether ghost folders (on disk only) are listed in the tree.</summary>
		public bool AllowGhostedFolders
		{
			get { return _bAllowGhostedFolders; }
			set { _bAllowGhostedFolders = value; }
		}

		/// <summary>Whether the tree and list show their context menus.</summary>
		public bool ContextMenuVisible
		{
			get { return _bContextMenuVisible; }
			set
			{
				_bContextMenuVisible = value;
				if (!value)
				{
					_folderTree.ContextMenu = null;
					_fileList.ContextMenu = null;
				}
			}
		}

		/// <summary>Makes the context menus' shortcut keys active (the main window calls it once its
		/// own menus are built).</summary>
		public void EnableContextMenuShortcuts()
		{
			_bEnableContextMenuShortcuts = true;
			foreach (ContextMenu menu in new ContextMenu[] { _folderTree.ContextMenu, _fileList.ContextMenu })
			{
				if (menu != null)
				{
					foreach (MenuItem item in menu.MenuItems)
					{
						item.ShowShortcut = true;
					}
				}
			}
		}

		/// <summary>Whether the file list is shown beside the tree (false: the tree alone).</summary>
		public bool ShowFilesPart
		{
			get { return _fileList.Visible; }
			set
			{
				_fileList.Visible = value;
				_splitter.Visible = value;
				_folderTree.Dock = value ? DockStyle.Left : DockStyle.Fill;
			}
		}

		/// <summary>Files, folder or nothing.</summary>
		public SelectionStateType SelectionState
		{
			get { return _selectionState; }
		}

		/// <summary>The list's selected rows; each row's Tag is its VaultClientFile.</summary>
		public ListView.SelectedListViewItemCollection SelectedFiles
		{
			get { return _fileList.SelectedItems; }
		}

		/// <summary>The files selected in the list, in list order.</summary>
		private VaultClientFile[] SelectedFileArray
		{
			get
			{
				ArrayList files = new ArrayList();
				foreach (ListViewItem item in _fileList.SelectedItems)
				{
					if (item.Tag is VaultClientFile)
					{
						files.Add(item.Tag);
					}
				}
				return (VaultClientFile[])files.ToArray(typeof(VaultClientFile));
			}
		}

		/// <summary>The folder selected in the tree, or null.</summary>
		public VaultClientFolder GetSelectedFolder()
		{
			return (_folderTree.SelectedNode != null) ? _folderTree.SelectedNode.Tag as VaultClientFolder : null;
		}

		/// <summary>A snapshot of the current selection.</summary>
		public RepositoryExplorerSelection GetRepositoryExplorerSelection()
		{
			RepositoryExplorerSelection sel = new RepositoryExplorerSelection();
			sel.SelectionState = _selectionState;
			sel.SelectedFolder = GetSelectedFolder();
			if (_selectionState == SelectionStateType.File)
			{
				sel.SelectedFiles = SelectedFileArray;
			}
			return sel;
		}

		/// <summary>This is the repository explorer view.</summary>
		public ViewControlType GetControlType()
		{
			return ViewControlType.RepositoryExplorer;
		}

		/// <summary>
		/// Rebuilds the tree from the active repository's root, keeping the expanded folders and the
		/// selection where those folders still exist (a selected folder renamed or moved is found by its ID).
		/// </summary>
		public void Populate()
		{
			string strSettings = GetSettingString();
			VaultClientFolder selected = GetSelectedFolder();
			_folderTree.BeginUpdate();
			try
			{
				// the old selection goes with the old nodes (Mono's TreeView keeps a cleared node selected)
				_folderTree.SelectedNode = null;
				_folderTree.Nodes.Clear();
				_fileList.Items.Clear();
				VaultClientRepository repository = (_clientInstance != null && _clientInstance.TreeCache != null) ? _clientInstance.TreeCache.Repository : null;
				if (repository != null && repository.Root != null)
				{
					_folderTree.Nodes.Add(MakeFolderNode(repository.Root));
				}
			}
			finally
			{
				_folderTree.EndUpdate();
			}
			SetSettingString(strSettings);
			selected = (_folderTree.SelectedNode == null && _folderTree.Nodes.Count > 0 && selected != null) ? ((VaultClientFolder)_folderTree.Nodes[0].Tag).FindFolderRecursive(selected.ID) : null;
			if (selected != null)
			{
				SelectFolder(selected.FullPath);
			}
			if (_folderTree.SelectedNode == null && _folderTree.Nodes.Count > 0)
			{
				_folderTree.SelectedNode = _folderTree.Nodes[0];
			}
			UpdateSelectionState();
		}

		/// <summary>
		/// Selects the folder strFolderPath in the tree, filling the levels above it; false when
		/// there is no such folder.
		/// </summary>
		public bool SelectFolder(string strFolderPath)
		{
			ExpandPath(strFolderPath);
			return _folderTree.SetSelectedNodeByPath(strFolderPath);
		}

		/// <summary>
		/// The expanded folders and the selected folder as one string: paths separated by '|',
		/// the selected folder first.
		/// </summary>
		public string GetSettingString()
		{
			ArrayList arrPaths = new ArrayList();
			_folderTree.GetExpandedNodePaths(arrPaths);
			StringBuilder sb = new StringBuilder(_folderTree.GetSelectedNodePath());
			foreach (string strPath in arrPaths)
			{
				sb.Append('|').Append(strPath);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Restores what GetSettingString saved; unknown paths are skipped, null or empty does nothing.
		/// </summary>
		public void SetSettingString(string strSettings)
		{
			if (strSettings == null || strSettings.Length == 0)
			{
				return;
			}
			string[] arParts = strSettings.Split('|');
			ArrayList arrExpanded = new ArrayList();
			for (int i = 1; i < arParts.Length; i++)
			{
				ExpandPath(arParts[i]);
				arrExpanded.Add(arParts[i]);
			}
			_folderTree.SetExpandedNodePaths(arrExpanded);
			if (arParts[0].Length > 0)
			{
				ExpandPath(arParts[0]);
				_folderTree.SetSelectedNodeByPath(arParts[0]);
			}
		}

		/// <summary>
		/// The text the file list shows for a working folder status.
		/// </summary>
		public static string GetWorkingFolderFileStatusAsString(WorkingFolderFileStatus status)
		{
			switch (status)
			{
				case WorkingFolderFileStatus.Current:
				case WorkingFolderFileStatus.NotControlled:
				case WorkingFolderFileStatus.FileCheckedOut:
					return string.Empty;
				case WorkingFolderFileStatus.FileModified:
					return "Edited";
				case WorkingFolderFileStatus.NotLatestRenegade:
					return "Renegade";
				case WorkingFolderFileStatus.LatestNotInWorkingFolder:
					return "Old";
				case WorkingFolderFileStatus.NotLatestChanged:
				case WorkingFolderFileStatus.Conflict:
					return "Needs Merge";
				case WorkingFolderFileStatus.Merged:
					return "Merged";
				case WorkingFolderFileStatus.NotInWorkingFolder:
					return "Missing";
				case WorkingFolderFileStatus.Missing:
					return "Missing";
				case WorkingFolderFileStatus.NotManaged:
					return "Unknown";
				case WorkingFolderFileStatus.Pinned:
					return "Pinned";
				case WorkingFolderFileStatus.New:
				case WorkingFolderFileStatus.NEW_EXTERNAL:
					return "New";
				case WorkingFolderFileStatus.LocalCheckedOut:
					return "Checked Out";
				case WorkingFolderFileStatus.LocalCheckedOutExclusive:
					return "Checked Out (Exclusive)";
				case WorkingFolderFileStatus.ObsoleteAndCheckedOutOther:
					return "Obsolete";
				default:
					return status.ToString();
			}
		}

		private TreeNode MakeFolderNode(VaultClientFolder folder)
		{
			TreeNode node = new TreeNode(folder.Parent == null ? folder.FullPath : folder.Name);
			node.Tag = folder;
			if (folder.IsGhost)
			{
				node.ForeColor = SystemColors.GrayText;
			}
			if (HasSubFolders(folder))
			{
				// A placeholder child shows the expander; BeforeExpand fills the real children.
				node.Nodes.Add(new TreeNode());
			}
			return node;
		}

		private bool HasSubFolders(VaultClientFolder folder)
		{
			return SubFolders(folder).Count > 0;
		}

		/// <summary>
		/// The subfolders of folder the tree lists: cloaked and snapshot folders as Tools - Options
		/// says (DisplayCloakedFolders, DisplayVirtualFolders), and with AllowGhostedFolders the
		/// folders on disk in its working folder that the repository does not have (ghosts).
		/// </summary>
		private ArrayList SubFolders(VaultClientFolder folder)
		{
			ArrayList subs = new ArrayList();
			UserOptions opts = _clientInstance.UserOptions;
			foreach (VaultClientFolder sub in folder.Folders)
			{
				if ((_bAllowGhostedFolders || !sub.IsGhost)
					&& (opts.GetBool("DisplayCloakedFolders") || !_clientInstance.TreeCache.IsFolderCloaked(sub.FullPath))
					&& (opts.GetBool("DisplayVirtualFolders") || !sub.Snapshot))
				{
					subs.Add(sub);
				}
			}
			string strLocal = _bAllowGhostedFolders ? _clientInstance.TreeCache.GetBestWorkingFolder(folder) : null;
			if (strLocal != null && Directory.Exists(strLocal))
			{
				foreach (string strDir in Directory.GetDirectories(strLocal))
				{
					string strName = Path.GetFileName(strDir);
					if (folder.Folders.Get(strName) == null && strName != WorkingFolder.HiddenFolderName && strName != WorkingFolder.BackupFolderName)
					{
						subs.Add(new VaultClientFolder(strDir, folder));
					}
				}
			}
			return subs;
		}

		private void FillChildren(TreeNode node)
		{
			if (node.Nodes.Count == 1 && node.Nodes[0].Tag == null)
			{
				node.Nodes.Clear();
				ArrayList subs = SubFolders((VaultClientFolder)node.Tag);
				subs.Sort(new FolderNameComparer());
				foreach (VaultClientFolder sub in subs)
				{
					node.Nodes.Add(MakeFolderNode(sub));
				}
			}
		}

		private void ExpandPath(string strPath)
		{
			// Fills the lazily built levels along strPath so the tree can find the node.
			TreeNodeCollection nodes = _folderTree.Nodes;
			string strSoFar = null;
			foreach (string strPart in strPath.Split('/'))
			{
				strSoFar = (strSoFar == null) ? strPart : strSoFar + "/" + strPart;
				TreeNode found = null;
				foreach (TreeNode node in nodes)
				{
					if (string.Compare(node.FullPath, strSoFar, true) == 0)
					{
						found = node;
						break;
					}
				}
				if (found == null)
				{
					return;
				}
				FillChildren(found);
				nodes = found.Nodes;
			}
		}

		private void FillFileList(VaultClientFolder folder)
		{
			_fileList.BeginUpdate();
			try
			{
				_fileList.Items.Clear();
				ApplyUserOptions();
				if (folder == null || folder.Files == null)
				{
					return;
				}
				ArrayList files = new ArrayList();
				foreach (VaultClientFile file in folder.Files)
				{
					files.Add(file);
				}
				// the files on disk in its working folder that the repository does not have (ghosts)
				WorkingFolder wf = (_clientInstance != null) ? _clientInstance.GetWorkingFolder(folder) : null;
				if (wf != null && _clientInstance.UserOptions.GetBool("ShowGhostFiles") && Directory.Exists(wf.GetLocalFolderPath()))
				{
					foreach (string strFile in Directory.GetFiles(wf.GetLocalFolderPath()))
					{
						if (folder.Files.Get(Path.GetFileName(strFile)) == null)
						{
							files.Add(new VaultClientFile(strFile, folder));
						}
					}
				}
				RepositoryExplorerFileProperties props = new RepositoryExplorerFileProperties();
				foreach (VaultClientFile file in files)
				{
					props.SetProperties(_clientInstance, file);
					string[] arTexts = new string[_arShownColumns.Length + 1];
					arTexts[0] = file.Name;
					for (int i = 0; i < _arShownColumns.Length; i++)
					{
						arTexts[i + 1] = (string)_arShownColumns[i].GetValue(props);
					}
					ListViewItem item = new ListViewItem(arTexts);
					item.Tag = file;
					if (file.IsGhost)
					{
						item.ForeColor = SystemColors.GrayText;
					}
					_fileList.Items.Add(item);
				}
			}
			finally
			{
				_fileList.EndUpdate();
			}
		}

		/// <summary>
		/// Gives the file list the columns (Display Columns) and the check boxes ("Use check boxes to
		/// select files") of the user's options; the columns are made again only when their choice changed.
		/// </summary>
		private void ApplyUserOptions()
		{
			UserOptions opts = (_clientInstance != null) ? _clientInstance.UserOptions : new UserOptions(null);
			_fileList.CheckBoxes = _fileList.EnableCheckBoxSelection = opts.GetBool("UseCheckBoxForSelect");
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(RepositoryExplorerFileProperties));
			ArrayList alShown = new ArrayList();
			for (int i = 0; i < COLUMNS.GetLength(0); i++)
			{
				if (opts.GetBool(COLUMNS[i, 0]))
				{
					alShown.Add(pdc[COLUMNS[i, 1]]);
				}
			}
			PropertyDescriptor[] arShown = (PropertyDescriptor[])alShown.ToArray(typeof(PropertyDescriptor));
			bool bSame = (_fileList.Columns.Count == arShown.Length + 1);
			for (int i = 0; bSame && i < arShown.Length; i++)
			{
				bSame = (arShown[i].Name == _arShownColumns[i].Name);
			}
			if (!bSame)
			{
				_fileList.Columns.Clear();
				_fileList.Columns.Add("Name", 200, HorizontalAlignment.Left);
				foreach (PropertyDescriptor pd in arShown)
				{
					_fileList.Columns.Add(pd.DisplayName, 100, HorizontalAlignment.Left);
				}
				_arShownColumns = arShown;
			}
		}

		private void UpdateSelectionState()
		{
			SelectionStateType newState;
			if (_fileList.SelectedItems.Count > 0)
			{
				newState = SelectionStateType.File;
			}
			else if (GetSelectedFolder() != null)
			{
				newState = SelectionStateType.Folder;
			}
			else
			{
				newState = SelectionStateType.None;
			}
			_selectionState = newState;
			if (SelectionStateChanged != null)
			{
				SelectionStateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A commit or a change to the pending change set (GUIClientInstance's event engine calls
		/// it on this control's thread): the tree and the list are redrawn from the tree cache.
		/// </summary>
		private void HandleEvent(ChangeSetItemsChangedEvent e)
		{
			Populate();
		}

		/// <summary>
		/// Another repository was chosen: the tree and the list show its tree.
		/// </summary>
		private void HandleEvent(ActiveRepositoryChangedEvent e)
		{
			Populate();
		}

		/// <summary>
		/// The user's options were read again (login, Tools - Options): the list takes their
		/// columns and check boxes.
		/// </summary>
		private void HandleEvent(UserOptionsChangedEvent e)
		{
			Populate();
		}

		/// <summary>
		/// A working folder was set or removed with ghost folders shown: the tree and the list are
		/// redrawn with the ghosts now on disk.
		/// </summary>
		private void HandleEvent(GhostFolderRefreshNeededEvent e)
		{
			Populate();
		}

		private void FolderTree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			FillChildren(e.Node);
		}

		private void FolderTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			FillFileList(e.Node.Tag as VaultClientFolder);
			UpdateSelectionState();
		}

		/// <summary>
		/// A right-click selects the folder under the mouse alone (no files), so its context menu
		/// acts on it as a folder selection.
		/// </summary>
		private void FolderTree_MouseDown(object sender, MouseEventArgs e)
		{
			TreeNode node = _folderTree.GetNodeAt(e.X, e.Y);
			if (e.Button == MouseButtons.Right && node != null)
			{
				_folderTree.SelectedNode = node;
				_fileList.SelectedItems.Clear();
			}
		}

		private void FileList_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateSelectionState();
		}

		private void FileList_DoubleClick(object sender, EventArgs e)
		{
			if (FileDoubleClick != null && _fileList.SelectedItems.Count > 0)
			{
				FileDoubleClick(this, e);
			}
		}

		private class FolderNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.Compare(((VaultClientFolder)x).Name, ((VaultClientFolder)y).Name, true);
			}
		}
	}
}
