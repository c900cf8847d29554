/*
 * A two-pane browser of the local file system: a folder tree built lazily from the logical drives,
 * and a sortable list of the selected folder's files. Tree nodes are filled one level ahead, so a
 * node shows an expand arrow only because its children were already loaded. _lastSelectedType
 * records which pane was used last, and SelectedItems and SelectedItemsCount answer from that
 * pane. Reading the selected files also records their rows in _removedFiles, which the remove and
 * recover methods later use to hide and restore rows. Column layout and splitter position
 * round-trip through a SettingTable.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using System.Collections;
using VaultLib;

namespace VaultClientUILib
{
	/// <summary>
	/// Describes one selected file or folder; OriginalIndex is the file's row index when it was
	/// selected, or -1 for a folder, and is the only value that can change after construction.
	/// </summary>
	public class FileExplorerSelectedItem
	{
		public enum ItemType
		{
			File,
			Folder
		}

		private ItemType _type;
		private string _name;
		private string _path;
		private int _parentIndex;

		public FileExplorerSelectedItem(ItemType type, string name, string path, int index)
		{
			_type = type;
			_name = name;
			_path = path;
			_parentIndex = index;
		}

		public FileExplorerSelectedItem(ItemType type, string name, string path)
		{
			_type = type;
			_name = name;
			_path = path;
			_parentIndex = -1;
		}

		public ItemType Type
		{
			get
			{
				return _type;
			}
		}

		public string Name
		{
			get 
			{
				return _name;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
		}

		public int OriginalIndex
		{
			get
			{
				return _parentIndex;
			}

			set
			{
				_parentIndex = value;
			}
		}
	}

	class DirectoryNode:TreeNode
	{
		/// <summary>
		/// True once every child of this node has had its own children loaded, not merely when this
		/// node's children are present.
		/// </summary>
		public bool SubDirectoriesAdded = false;
		public DirectoryNode(string text):base(text)
		{
		}
	}

	public class FileExplorer : UserControl
	{
		FileExplorerSelectedItem.ItemType _lastSelectedType;

		/// <summary>
		/// File names, not paths, hidden from the list; null shows all files. ArrayList.IndexOf
		/// makes the match exact and case-sensitive.
		/// </summary>
		ArrayList _excludeFiles = null;

		/// <summary>
		/// Rows taken out of, or marked for taking out of, the view; each row's Tag holds its full
		/// path, which is the key the remove and recover methods match on.
		/// </summary>
		ArrayList _removedFiles = new ArrayList();

		System.Windows.Forms.Splitter splitter;
		SortedListView listViewFiles;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ColumnHeader columnHeaderFile;
		private System.Windows.Forms.ColumnHeader columnHeaderSize;
		private System.Windows.Forms.TreeView treeViewFolders;
		private System.Windows.Forms.ColumnHeader columnHeaderModified;
		private System.ComponentModel.IContainer components;

		public event EventHandler FileDoubleClick;
		public event EventHandler SelectionChanged;

		public FileExplorer()
		{
			// required to design form support
			InitializeComponent();
			
			// Drive roots are listed during construction, before the control is shown.
			FillDirectoryTree();
			_lastSelectedType = FileExplorerSelectedItem.ItemType.Folder;

			listViewFiles.FullRowSelect = true;
		}
		
		public ArrayList FileFilterList
		{
			set
			{
				_excludeFiles = value;
			}
		}

		public FileExplorerSelectedItem[] SelectedItems
		{
			get
			{
				switch(_lastSelectedType)
				{
					case FileExplorerSelectedItem.ItemType.File:
						return SelectedFiles();
					default:
						return SelectedFolders();
				}
			}

		}

		public int SelectedItemsCount
		{
			get
			{
				switch (_lastSelectedType)
				{
					case FileExplorerSelectedItem.ItemType.File:
						return listViewFiles.SelectedItems.Count;
					default:
						// The tree has at most one selected node, so a folder selection counts as
						// 0 or 1.
						return (treeViewFolders.SelectedNode != null) ? 1 : 0;
				}
			}

		}

		/// <summary>
		/// Looks for a stored row whose full path equals recoveredItem.Text and reinserts it at the
		/// index parsed from recoveredItem. A failed parse or insert moves on to the next stored
		/// row; a success removes the row from _removedFiles and ends the search.
		/// </summary>
		public void RecoverSelectedFileInView(ListViewItem recoveredItem)
		{
			if (_removedFiles == null)
				return;
			ListViewItem item = null;
			for (int i = 0; i < _removedFiles.Count; i++)
			{
				item = (ListViewItem)_removedFiles[i];
				if ((string)item.Tag == recoveredItem.Text)
				{
					int originalIndex = -1;
					string indexText = recoveredItem.SubItems[3].Text;
					try
					{
						// the original index is kept in the fourth column
						originalIndex = (int)TypeDescriptor.GetConverter(originalIndex).ConvertFrom(indexText);
						// An index greater than the current row count throws and is caught below.
						listViewFiles.Items.Insert(originalIndex, item);
						_removedFiles.RemoveAt(i);
					}
					catch (Exception)
					{
						continue;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Only rows already recorded in _removedFiles can be removed; an unrecorded path, or a
		/// recorded row that is no longer in the list, leaves the view unchanged.
		/// </summary>
		public void RemoveSelectedFileFromView(string path)
		{
			if (_removedFiles == null)
				return;
			foreach(ListViewItem item in _removedFiles)
			{
				if((string)item.Tag == path)
				{
					int index = -1;
					// IndexOf finds the stored row object itself, not an equal-looking row.
					index = listViewFiles.Items.IndexOf(item);
					if(index < 0)
						break;
					listViewFiles.Items.RemoveAt(index);
					return;
				}
			}
		}

		/// <summary>
		/// Records every visible row in _removedFiles, then removes each recorded row from the
		/// view.
		/// </summary>
		public void RemoveAllFilesFromView()
		{
			if (_removedFiles == null)
				_removedFiles = new ArrayList(listViewFiles.Items.Count);
			for (int i = 0; i < listViewFiles.Items.Count; i++)
			{
				bool alreadyRemoved = false;
				ListViewItem item = listViewFiles.Items[i];
				foreach (object removed in _removedFiles)
				{
					// Tag is typed object, so this == compares references, not path text.
					if (((ListViewItem)removed).Tag == item.Tag)
					{
						alreadyRemoved = true;
						break;
					}
				}
				if (!alreadyRemoved)
					_removedFiles.Add(item);
			}
			foreach (ListViewItem removedItem in _removedFiles)
			{
				RemoveSelectedFileFromView((string)removedItem.Tag);
			}
		}

		public void ClearRemovedItems()
		{
			_removedFiles.Clear();
		}

		/// <summary>
		/// Walks the tree one path segment at a time, case-insensitively. For example, "C:\Temp\a"
		/// splits into "C:", "Temp" and "a"; "C:" matches the drive node "C:\" through the
		/// trailing-backslash test, and empty segments are skipped. The search stops at the first
		/// segment that is not found and selects the deepest node matched so far.
		/// </summary>
		public void FindFolder(string path)
		{
			string[] pathSegs = path.Split('\\');
			TreeNodeCollection nodes = treeViewFolders.Nodes;
			bool found = false;
			TreeNode theTreeNode = null;
			foreach(string p in pathSegs)
			{
				if(p.Length > 0)
				{
					found = false;
					foreach(DirectoryNode child_dir in nodes)
					{
						if(child_dir.Text.ToLower() == p.ToLower() ||
							child_dir.Text.ToLower() == p.ToLower() + "\\")
						{
							found = true;
							// The children's children are loaded so the next level can be searched
							// and shows expand arrows.
							if(!child_dir.SubDirectoriesAdded)
								AddSubDirectories(child_dir);
							nodes = child_dir.Nodes;
							theTreeNode = child_dir;
							break;
						}
					}
					if(!found)
						break;
				}
			}
			if(theTreeNode != null)
			{
				theTreeNode.Expand();
				treeViewFolders.SelectedNode = theTreeNode;
				treeViewFolders.SelectedNode = theTreeNode;
				theTreeNode.EnsureVisible();
			}
		}

		protected FileExplorerSelectedItem[] SelectedFiles()
		{
			// _removedFiles is cleared and refilled with the current selection, so each read of
			// SelectedItems for files replaces what the remove and recover methods work on.
			if (_removedFiles == null)
				_removedFiles = new ArrayList(listViewFiles.Items.Count);
			_removedFiles.Clear();
			FileExplorerSelectedItem[] ret = new FileExplorerSelectedItem[listViewFiles.SelectedItems.Count];
			for(int i = 0; i < listViewFiles.SelectedItems.Count; i++)
			{
				ListViewItem item = listViewFiles.SelectedItems[i];
				// The index is the row's position in the whole list, not its position within the
				// selection.
				int index = listViewFiles.Items.IndexOf(item);
				ret[i] = new FileExplorerSelectedItem(FileExplorerSelectedItem.ItemType.File, item.Text, (string)item.Tag, index);
				_removedFiles.Add(item);
			}
            return ret;

		}

		protected FileExplorerSelectedItem[] SelectedFolders()
		{

			return new FileExplorerSelectedItem[] {
													  new FileExplorerSelectedItem(FileExplorerSelectedItem.ItemType.Folder, 
													  treeViewFolders.SelectedNode.Text, GetPathFromNode(treeViewFolders.SelectedNode))
												  };
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FileExplorer));
			this.treeViewFolders = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.listViewFiles = new VaultClientUILib.SortedListView();
			this.columnHeaderFile = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSize = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderModified = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewFolders.ImageIndex = 1;
			this.treeViewFolders.ImageList = this.imageList;
			this.treeViewFolders.Location = new System.Drawing.Point(0, 0);
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.SelectedImageIndex = 2;
			this.treeViewFolders.Size = new System.Drawing.Size(192, 336);
			this.treeViewFolders.TabIndex = 0;
			this.treeViewFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			this.treeViewFolders.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFolders_BeforeSelect);
			this.treeViewFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFolders_BeforeExpand);
			this.treeViewFolders.Enter += new System.EventHandler(this.treeViewFolders_Enter);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(192, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(3, 336);
			this.splitter.TabIndex = 1;
			this.splitter.TabStop = false;
			// 
			// listViewFiles
			// 
			this.listViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                            this.columnHeaderFile,
                                                                                            this.columnHeaderSize,
                                                                                            this.columnHeaderModified});
			this.listViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewFiles.DrawArrows = true;
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.Location = new System.Drawing.Point(195, 0);
			this.listViewFiles.Name = "listViewFiles";
			this.listViewFiles.Size = new System.Drawing.Size(349, 336);
			this.listViewFiles.SmallImageList = this.imageList;
			this.listViewFiles.SortColumn = 0;
			this.listViewFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewFiles.TabIndex = 2;
			this.listViewFiles.View = System.Windows.Forms.View.Details;
			this.listViewFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewFiles_KeyDown);
			this.listViewFiles.DoubleClick += new System.EventHandler(this.listViewFiles_DoubleClick);
			this.listViewFiles.Enter += new System.EventHandler(this.listViewFiles_Enter);
			this.listViewFiles.SelectedIndexChanged += new System.EventHandler(this.listViewFiles_SelectedIndexChanged);
			// 
			// columnHeaderFile
			// 
			this.columnHeaderFile.Text = "File";
			this.columnHeaderFile.Width = 160;
			// 
			// columnHeaderSize
			// 
			this.columnHeaderSize.Text = "Size";
			this.columnHeaderSize.Width = 100;
			// 
			// columnHeaderModified
			// 
			this.columnHeaderModified.Text = "Modified";
			this.columnHeaderModified.Width = 140;
			// 
			// FileExplorer
			// 
			this.Controls.Add(this.listViewFiles);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.treeViewFolders);
			this.Name = "FileExplorer";
			this.Size = new System.Drawing.Size(544, 336);
			this.Load += new System.EventHandler(this.FileSystemBrowser_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void FileSystemBrowser_Load(object sender, System.EventArgs e)
		{
			// Column 0 keeps the default sort; the Size and Modified columns hold formatted text,
			// so they are given size and date ordering instead.
			listViewFiles.SetSortType(1, SortedListView.SortType.FileSize);
			listViewFiles.SetSortType(2, SortedListView.SortType.Date);
		}
		
		/// <summary>
		/// Every drive that has a root directory gets a node. Removable, CD-ROM and unknown-type
		/// drives get no children here, and BeforeSelect loads them on first selection.
		/// </summary>
		void FillDirectoryTree()
		{
			string[] drives = Environment.GetLogicalDrives();
			for(int i = 0; i < drives.Length; i++)
			{
				PlatformInvokeKernel32.DriveTypes dt = PlatformInvokeKernel32.GetDriveType(drives[i]);
				if(dt != PlatformInvokeKernel32.DriveTypes.DRIVE_NO_ROOT_DIR)
				{
					DirectoryNode node = new DirectoryNode(drives[i]);
					treeViewFolders.Nodes.Add(node);
					switch(dt)
					{
						case PlatformInvokeKernel32.DriveTypes.DRIVE_REMOVABLE:
						case PlatformInvokeKernel32.DriveTypes.DRIVE_CDROM:
							// This continue belongs to the for loop, so it skips AddDirectories
							// for these drives.
							continue;
					}
					if(dt != PlatformInvokeKernel32.DriveTypes.DRIVE_UNKNOWN)
					{
						AddDirectories(node);
					}
				}
			}
		}

		/// <summary>
		/// Adds one level of child nodes for the folder's subdirectories, skipping the names
		/// _sgvault, _sgbak, .sgvault and .sgbak in any letter case. It does not check for
		/// duplicates; callers invoke it only on nodes with no children or on nodes not yet marked.
		/// An I/O error such as an unreadable drive is swallowed.
		/// </summary>
		private void AddDirectories(DirectoryNode node)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(GetPathFromNode(node));
				DirectoryInfo[] dirs = di.GetDirectories();
				foreach (DirectoryInfo subdir in dirs)
				{
					string name = subdir.Name;
					if(!name.Equals(".")
						&& !name.Equals("..")
						&& !name.ToLower().Equals(@"_sgvault")
						&& !name.ToLower().Equals(@"_sgbak")
						&& !name.ToLower().Equals(@".sgvault")
						&& !name.ToLower().Equals(@".sgbak")
						)
					{
						DirectoryNode newNode = new DirectoryNode(name);
						node.Nodes.Add(newNode);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Loads the grandchildren of node, then marks it so later expands and searches skip the
		/// disk.
		/// </summary>
		private void AddSubDirectories(DirectoryNode node)
		{
			for(int i = 0; i < node.Nodes.Count; i++)
			{
				AddDirectories((DirectoryNode)node.Nodes[i]);
			}
			node.SubDirectoriesAdded = true;
		}

		/// <summary>
		/// Joins node texts upward from the root; for example, C:\ then Temp then a gives
		/// C:\Temp\a, with Path.Combine adding no extra separator after the root's backslash.
		/// </summary>
		string GetPathFromNode(TreeNode node)
		{
			if(node.Parent == null)
				return node.Text;
			return Path.Combine(GetPathFromNode(node.Parent), node.Text);
		}

		private void treeViewFolders_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			DirectoryNode node = (DirectoryNode)e.Node;
			if(node.Nodes.Count <= 0)
				AddDirectories(node);
		}

		private void treeViewFolders_AfterSelect(object source, TreeViewEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;
				string selectedDate = GetPathFromNode(treeViewFolders.SelectedNode);
				// Start updating the file subitems
				listViewFiles.BeginUpdate();

				// Clear out any old entries in the ListView.
				listViewFiles.Items.Clear();

				try
				{
					string[] files;
					// Get a list of all files of all types currently on disk in this directory
					files = Directory.GetFiles(selectedDate);
					foreach (String path in files)
					{
						FileInfo fileInfo = new FileInfo(path);
						if (_excludeFiles == null || _excludeFiles.IndexOf(fileInfo.Name) < 0)
						{
							ListViewItem lvi = new ListViewItem(new string[] { fileInfo.Name, VaultLib.Misc.GetPrettyFileSize(fileInfo.Length), fileInfo.LastWriteTime.ToString() }, 0);
							// The full path stored in Tag is the key used by the remove and
							// recover methods.
							lvi.Tag = fileInfo.FullName;

							// Add the ListViewItem to the ListView.
							listViewFiles.Items.Add(lvi);    
						}
					}

				}
				catch
				{ }

				// Continue updating subitems
				listViewFiles.EndUpdate();

				// _lastSelectedType is not changed here; it follows focus through the Enter
				// handlers.
				if (SelectionChanged != null)
					SelectionChanged(source, e);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
            
		}

		private void treeViewFolders_BeforeExpand(object source, TreeViewCancelEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				DirectoryNode theNode = (DirectoryNode)e.Node;
				if(!theNode.SubDirectoriesAdded)
					AddSubDirectories(theNode);
				// Expanding also selects the node, which lists its files through AfterSelect.
				treeViewFolders.SelectedNode = e.Node;
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			_lastSelectedType = FileExplorerSelectedItem.ItemType.File;
			if(SelectionChanged != null)
				SelectionChanged(sender, e);
		}

		private void treeViewFolders_Enter(object sender, EventArgs e)
		{
			_lastSelectedType = FileExplorerSelectedItem.ItemType.Folder;
			if(SelectionChanged != null)
			{
				// The event is suppressed when the tree gets focus with nothing selected, because
				// SelectedFolders needs a node.
				if (treeViewFolders.SelectedNode != null)
					SelectionChanged(sender, e);
			}
		}

		private void listViewFiles_DoubleClick(object sender, EventArgs e)
		{
			if(FileDoubleClick != null)
				FileDoubleClick(sender, e);
		}

		private void listViewFiles_Enter(object sender, EventArgs e)
		{
			_lastSelectedType = FileExplorerSelectedItem.ItemType.File;
			if(SelectionChanged != null)
				SelectionChanged(sender, e);
		}

		public virtual string GetSettingString()
		{
			return GetSettingTable().GetSettingString();
		}

		public virtual void SetSettingString(string settingString)
		{
			SetSettingTable(new SettingTable(settingString));
		}

		public virtual SettingTable GetSettingTable()
		{
			SettingTable table = new SettingTable();
			// The settings are stored under the FileExplorer section; SetSettingTable reads them
			// back with the same keys.
			table.SetString("FileExplorer", "ListViewFiles", listViewFiles.GetSettingString());
			table.SetInt("FileExplorer", "Split", splitter.SplitPosition);
			return table;
		}

		public virtual void SetSettingTable(SettingTable table)
		{
			listViewFiles.SetSettingString(table.GetString("FileExplorer", "ListViewFiles"));
			splitter.SplitPosition = table.GetInt("FileExplorer", "Split");
		}

		private void listViewFiles_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Ctrl+A selects every row, with redrawing held off until the loop ends.
			if(e.Control && e.KeyCode == Keys.A)
			{
				listViewFiles.BeginUpdate();
				foreach(ListViewItem item in listViewFiles.Items)
					item.Selected = true;
				listViewFiles.EndUpdate();
			}
		}
	}
}
