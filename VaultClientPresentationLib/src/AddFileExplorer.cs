using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultLib;
using System.Text.RegularExpressions;
using System.Text;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for AddFileExplorer.
	/// </summary>
	public class AddFileExplorer : System.Windows.Forms.UserControl
	{
		#region Private Member Variables

		private VaultClientFolder _rootVaultFolder;

		// These boolean variables trap check and select events generated 
		//    from method calls within the same thread
		private bool _bCheckingTreeNode;
		private bool _bSelectingTreeNode;

		private SortedListView _pendingListView;
		private bool _workingFolderMode;

		/// <summary>
		/// Wildcard patterns checked against names only. Null means nothing is excluded.
		/// </summary>
		private string[] _fileExclusionList;
		private string[] _folderExclusionList;
		private ClientInstance _ci;

		private System.Windows.Forms.Splitter splitter;
		private SortedListView listViewFiles;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ColumnHeader columnHeaderFile;
		private System.Windows.Forms.ColumnHeader columnHeaderSize;
		private TriStateTreeView treeViewFolders;
		private System.Windows.Forms.ColumnHeader columnHeaderModified;
		private System.ComponentModel.IContainer components;
		#endregion
		#region Public Events

		public event System.EventHandler FileDoubleClick;
		public event System.EventHandler SelectionChanged;
		#endregion
		#region Public Properties
		public AddFileExplorer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The file list keeps full-row selection.
			this.listViewFiles.FullRowSelect = true;
			// Replaces the designer's image list, so file rows show no icons.
			this.listViewFiles.SmallImageList = null;
		}

		public VaultClientFolder RootVaultFolder
		{
			set
			{
				_rootVaultFolder = value;
			}
		}

		public SortedListView PendingListView
		{
			set
			{
				_pendingListView = value;
			}
		}

		public bool WorkingFolderMode
		{
			get
			{
				return _workingFolderMode; 
			}
			set
			{
				_workingFolderMode = value;
			}
		}

		public ClientInstance clientInstance
		{
			get
			{
				return _ci;
			}
			set
			{
				_ci = value;
			}
		}

		public Splitter FileSplitter
		{
			get { return this.splitter; }
		}

		public TriStateTreeView TreeViewFolders
		{
			get
			{
				return this.treeViewFolders;
			}
		}

		public SortedListView ListViewFiles
		{
			get
			{
				return this.listViewFiles;
			}
		}

		public string[] FileExclusionList
		{
			set
			{
				_fileExclusionList = value;
			}
			get
			{
				return _fileExclusionList;
			}
		}

		public string[] FolderExclusionList
		{
			set
			{
				_folderExclusionList = value;
			}
			get
			{
				return _folderExclusionList;
			}
		}

		#endregion Public Properties

		#region Event Handlers
		private void FileSystemBrowser_Load(object sender, System.EventArgs e)
		{
			// The Size and Modified columns hold formatted text, so they sort as byte counts and
			// dates instead of strings.
			listViewFiles.SetSortType(1, SortedListView.SortType.Bytes);
			listViewFiles.SetSortType(2, SortedListView.SortType.Date);
		}



		#endregion Event Handlers

		#region Private Functions
		/// <summary>
		/// Clean up any resources being used
		/// </summary>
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

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddFileExplorer));
			this.treeViewFolders = new TriStateTreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.splitter = new System.Windows.Forms.Splitter();
			this.listViewFiles = new SortedListView();
			this.columnHeaderFile = new ColumnHeader();
			this.columnHeaderSize = new ColumnHeader();
			this.columnHeaderModified = new ColumnHeader();
			this.SuspendLayout();
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeViewFolders.HideSelection = false;
			this.treeViewFolders.ImageIndex = 1;
			this.treeViewFolders.Location = new System.Drawing.Point(0, 0);
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.SelectedImageIndex = 1;
			this.treeViewFolders.Size = new System.Drawing.Size(192, 336);
			this.treeViewFolders.TabIndex = 0;
			this.treeViewFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFolders_BeforeExpand);
			this.treeViewFolders.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFolders_AfterCheck);
			this.treeViewFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			this.treeViewFolders.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewFolders_BeforeSelect);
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
			this.listViewFiles.CheckBoxes = true;
			this.listViewFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnHeaderFile,
																							 this.columnHeaderSize,
																							 this.columnHeaderModified});
			this.listViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewFiles.DrawArrows = true;
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.HideSelection = false;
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
			this.listViewFiles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewFiles_ItemCheck);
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
			// AddFileExplorer
			// 
			this.Controls.Add(this.listViewFiles);
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.treeViewFolders);
			this.Name = "AddFileExplorer";
			this.Size = new System.Drawing.Size(544, 336);
			this.Load += new System.EventHandler(this.FileSystemBrowser_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Directory exploration
		// Find a folder node that might end in a wildcard, slash, and/or full path.  We're
		// able to handle forward slash and subdirectories mapped to drive letters
		public TreeNode FindFolder(string path)
		{
			string[] paths;
			// Working-folder tree paths use "/", and disk paths use "\".
			char seperator = '\\';

			if(_workingFolderMode)
				seperator = '/';

			paths = path.Split(seperator);

			TreeNodeCollection tnc = this.treeViewFolders.Nodes;
			bool match = false;
			TreeNode tn = null;


			// Handle any directory explorer paths mapped to drives
			foreach(DirectoryNode t in tnc)
			{
				// Handles root nodes for UNC shares such as "\\server\share". The node's text is
				// cut from the path, and the search continues inside that node.
				if(t.Text.StartsWith(@"\\") && t.Text.LastIndexOf(@"\") > 1 && path.ToLower().StartsWith(t.Text.ToLower() ))
				{
					path = path.Substring(t.Text.Length);
					paths = path.Split(seperator);
					
					if(t.SubDirectoriesAdded == false)
						this.AddSubDirectories(t);

					tnc = t.Nodes;
					tn = t;
				}

			}



			foreach(string p in paths)
			{
				if(p.Length > 0)
				{
					match = false;
					foreach(DirectoryNode t in tnc)
					{
						// Node text may carry a trailing separator, so "name" + separator is
						// accepted as well.
						if(t.Text.ToLower() == p.ToLower() || t.Text.ToLower() == p.ToLower() + seperator )
						{
							match = true;

							if(t.SubDirectoriesAdded == false)
								this.AddSubDirectories(t);

							tnc = t.Nodes;
							tn = t;
							break;
						}
					}
					if(!match)
						break;

				}
			}

			return tn;
		}
		
		// Find a folder node and select it, return true if successful
		public bool FindAndSelectFolder(string path)
		{
			TreeNode node = FindFolder(path);
			
			if(node != null)
			{
				node.Expand();
				this.treeViewFolders.SelectedNode = node;
				node.EnsureVisible();
				this.treeViewFolders.SelectedNode = node;
				return true;
			}
			else
			{
				return false;
			}
		}


		// Find file in Listview, providing the directory name works
		public bool FindAndSelectFile(string path)
		{
			// Returns true when the folder is found, whether or not the file is in it. The file
			// name match is case-sensitive.
			string directory = Path.GetDirectoryName(path);
			if(_workingFolderMode)
				directory = directory.Replace("\\", "/");

			bool folderFound = FindAndSelectFolder(directory);
			if(folderFound )
			{
				string fileName = Path.GetFileName(path);

				foreach(ListViewItem skinnyListItem in this.listViewFiles.Items)
				{
					if(  fileName.Equals(skinnyListItem.Text) )
					{
						skinnyListItem.Checked = true;
						skinnyListItem.EnsureVisible();
						skinnyListItem.Selected = true;
						folderFound = true;
						break;
					}
				}
			}
			return folderFound;
		}
		// Find file with changset
		public bool FindAndSelectFile(ChangeSetItem_AddFile ci)
		{
			string path = null;

			if(_workingFolderMode)
			{
				try
				{
					int rootcharNumber = 0;
					string rootFolder = Path.GetDirectoryName(_rootVaultFolder.FullPath);

					if(rootFolder != null && rootFolder.Length > 0)
					{
						// Strips the parent of the root vault folder plus one separator, so the
						// path starts with the root folder's name, as the top tree node does. Only
						// the length is used, so separator style does not matter. Example: root
						// "$/a/b" gives "$/a/b/c/f.txt" → "b/c/f.txt".
						rootcharNumber = rootFolder.Length + 1;
						path = ci.RepositoryPath.Substring(rootcharNumber);
					}
					else
						path = ci.RepositoryPath;
				}
				catch
				{
					path = "";
				}
			}
			else
				path = ci.DiskFile;

			return FindAndSelectFile(path);
		}
		#endregion
		public void FillRootDirectoryTree()
		{			
			treeViewFolders.Sorted = true;
			treeViewFolders.BeginUpdate();
			// Used for working folders
			if(_workingFolderMode)
				FillDirectoryTreeWithWorkingFolders();

			else
			{
				string[] strDrives = System.Environment.GetLogicalDrives();
				for(int i = 0; i < strDrives.Length; i++)
				{
					PlatformInvokeKernel32.DriveTypes driveType = PlatformInvokeKernel32.GetDriveType(strDrives[i]);

					// Append directories only--don't append floppys, CD's because it makes
					// the user wait.
					if(driveType != PlatformInvokeKernel32.DriveTypes.DRIVE_NO_ROOT_DIR)
					{
						DirectoryNode rootNode = new DirectoryNode(strDrives[i]);

						if(rootNode.Text.EndsWith("\\"))
						{
							// Drive roots show as "C:", which is why a trailing separator is added
							// back when listing files or reading folders.
							rootNode.Text = rootNode.Text.TrimEnd('\\');
						}
						// Under Mono on Linux the one drive is "/": its node has no text, so the paths of the
						// nodes below it ("\tmp\dir") name their folders (MONO_IOMAP).
						else if(rootNode.Text == "/")
							rootNode.Text = "";
						treeViewFolders.Nodes.Add(rootNode);
						// Drives with no root directory get no node. Removable, CD and unknown
						// drives get a node but are not scanned up front, to avoid waiting on
						// them.
						if( driveType != PlatformInvokeKernel32.DriveTypes.DRIVE_REMOVABLE &&
							driveType != PlatformInvokeKernel32.DriveTypes.DRIVE_CDROM &&
							driveType != PlatformInvokeKernel32.DriveTypes.DRIVE_UNKNOWN )
						{
							AddDirectories(rootNode);
						}
					}
				}
			}
			treeViewFolders.EndUpdate();
		}
	
		public DirectoryNode FillDirectoryTree(string strPath)
		{
			DirectoryNode node = new DirectoryNode(strPath);
			treeViewFolders.Nodes.Add(node);
			AddDirectories(node);
			return node;
		}

		private void AddDirectories(DirectoryNode node)
		{
			SimpleLogger.Log.WriteLine("addFileExplorer", "AddDirectories for {0} Started", GetFullPath(node));

			try 
			{
				DirectoryInfo dir = new DirectoryInfo(this.GetLocalFolderFromNode(node) + "\\");
				DirectoryInfo[] dirs = dir.GetDirectories();
				SimpleLogger.Log.WriteLine("addFileExplorer", "AddDirectories for {0} has {1} subfolders", GetFullPath(node), dirs.Length);
				for(int i = 0; i < dirs.Length; i++)
				{
					string s = dirs[i].Name;
					// Folders with these names are never shown, whatever their case.
					if(!s.Equals(".") && !s.Equals("..") &&
						!s.ToLower().Equals("_sgvault") &&
						!s.ToLower().Equals("_sgbak") &&
						!s.ToLower().Equals(".sgvault") &&
						!s.ToLower().Equals(".sgbak"))
					{
						node.Nodes.Add(new DirectoryNode(s));
					}
				}
			} 
			catch
			{
				// example:if a CD drive doesn't have a CD - we do nothing!
			}
			SimpleLogger.Log.WriteLine("addFileExplorer", "AddDirectories for {0} Finished", GetFullPath(node));
		}

		/// <summary>
		/// Loads the grandchildren one level ahead, so expand glyphs appear before the user opens a
		/// node. This node's own children must already be loaded.
		/// </summary>
		private void AddSubDirectories(DirectoryNode node)
		{
			for(int i = 0; i < node.Nodes.Count; i++)
			{
				AddDirectories((DirectoryNode)node.Nodes[i]);
			}
			node.SubDirectoriesAdded = true;
		}

		private void FillDirectoryTreeWithWorkingFolders()
		{
			// Without a client instance the tree stays empty. _rootVaultFolder must also be set
			// before this runs.
			if(_ci == null)
				return;

			DirectoryNode node = new DirectoryNode(_rootVaultFolder.Name);
			node.Tag = _rootVaultFolder;
			// The working-folder tree is built whole from the repository folders, so lazy loading
			// is switched off for every node.
			node.SubDirectoriesAdded = true;
			
			this.treeViewFolders.Nodes.Add(node);
			this.AddSubWorkingFoldersToTree(node);
		}
		
		private void AddSubWorkingFoldersToTree(DirectoryNode node)
		{
			try
			{
				VaultClientFolder vaultFolderTag = (VaultClientFolder)node.Tag;
				// Any exception stops adding the remaining folders at this level, with no message.
				foreach(VaultClientFolder treeFolder in vaultFolderTag.Folders)
				{
					DirectoryNode tempNode = new DirectoryNode(treeFolder.Name);
					tempNode.Tag = treeFolder;
					tempNode.SubDirectoriesAdded = true;
					node.Nodes.Add(tempNode);

					this.AddSubWorkingFoldersToTree(tempNode);
				}
			}
			catch
			{
			}
		}

		public static string GetFullPath(TreeNode node)
		{
			return node.FullPath;
		}

		private bool FileExistsInRepository(TreeNode node, string strFileName)
		{
			bool fileExists = false;
			string folder;

			if(_workingFolderMode)
			{
				// In disk mode only the folder that is exactly the root's best working folder is
				// checked against the repository; files elsewhere are treated as absent.
				folder = GetRepositoryPathString(GetFullPath(node));
			}
			else
			{
				folder = _rootVaultFolder.FullPath;

				// If we're not in the root working folder or its children then it can't be
				// a match
				string treePath = _ci.TreeCache.GetBestWorkingFolder(_rootVaultFolder);
				// Both paths are compared case-insensitively, so a null or different working
				// folder returns false.
				if(treePath == null || treePath.ToLower() != GetFullPath(node).ToLower())
					return false;
			}

			string fileName = folder + '/' + strFileName;

			VaultClientFile file = _ci.TreeCache.Repository.Root.FindFileRecursive(fileName);
			if(file != null)
				fileExists = true;

			return fileExists;
		}
		public string GetLocalFolderFromNode(TreeNode node)
		{
			string folderLocalPath = null;

			if(_workingFolderMode)
			{
				string repositoryPath = GetRepositoryPathString(GetFullPath(node));
				VaultClientFolder f = _ci.TreeCache.Repository.Root.FindFolderRecursive(repositoryPath);
				folderLocalPath = _ci.TreeCache.GetBestWorkingFolder(f);
			}
			else
			{
				folderLocalPath = GetFullPath(node);
			}

			return folderLocalPath;
		}


		// Obtain a relative repository pathe given a disk drive path.  If the Active Folder is
		// $/Develop
		// Input - c:/sourcesafe3.sdk/vaultdev_work/presentationlib, or c:/sourcesafe3.sdk
		// Output - $/Vaultclient_Work/PresentationLib, or $/Develop
		private string GetRepositoryPathString(string treeViewPath)
		{
			string rel = null;
			
			rel = treeViewPath;

			// Always work with unix-style seperators
			rel = rel.Replace(@"\", "/");

			// Working folder mode is a little weird because we've built the
			// tree so that you can select the root working folder object and
			// view all of its content.  This makes a bit easier on the user, 
			// but leaves us having to swap the root
			// vault folder with truncated pathnames.  eg ("$/vaultdev_work/developnew" becomes "$/develop").
			if( _workingFolderMode)
			{
				// Remove everything except project folder from pathname
				if(rel.IndexOf("/") > -1)
					rel = rel.Substring(rel.IndexOf("/"));
				else
					rel = "";

				rel = _rootVaultFolder.FullPath + rel;
			}
			else
				rel = _rootVaultFolder.FullPath + "/" + rel;

			return rel;
		}
		// Return a relative repository path given a disk drive path.  
		//      (c:/sourcesafe3.sdk/Variable/LIB, $/RootVaultFolder) --> $/CurrentVaultFolder/Variable/LIB
		private string GetRepositoryPathString(ChangeSetItem_AddPartialFolder ci, TreeNode Node)
		{
			string currentFolder = GetFullPath(Node);
			string rel = "";

			// Always work with unix-style seperators
			currentFolder = currentFolder.Replace(@"\", "/");

			// Appends the part of the node's disk path beyond the partial folder's DiskFolder to
			// its RepositoryPath. Both paths come from TreeNode.FullPath, so the lengths line up
			// after the slash swap. Example: DiskFolder "C:\src" and node "C:\src\lib" give
			// RepositoryPath + "/lib". A node above DiskFolder yields "".
			if(ci.DiskFolder.Length <= currentFolder.Length)
			{
				rel = currentFolder.Substring(ci.DiskFolder.Length);
				if(rel.Length > 0 && rel[0] != '/')
					rel = ci.RepositoryPath + "/" + rel;
				else
					rel = ci.RepositoryPath + rel;
			}

			return rel;
		}

		#region Tree manipulation
		private void treeViewFolders_BeforeExpand(object source, TreeViewCancelEventArgs e)
		{
			try
			{
			this.Cursor = Cursors.WaitCursor;
			DirectoryNode DirectoryNode = (DirectoryNode)e.Node;
			// After loading the new nodes, their check states are set from the pending list.
			// Selecting the node then fills the file list.
			if( DirectoryNode.SubDirectoriesAdded == false)
			{
				AddSubDirectories(DirectoryNode);
				ListViewItem liPending = null;
				liPending = FindPendingItem(e.Node);
				SetFolderCheckStateRecursive(e.Node, liPending);
			}
			treeViewFolders.SelectedNode = e.Node;
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}


		private void treeViewFolders_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			DirectoryNode DirectoryNode = (DirectoryNode)e.Node;
			// Loads children lazily, only for a node that has none yet and has not been loaded.
			if( DirectoryNode.Nodes.Count <= 0 )
			{
				// We can't descend any further, try to add subdirectories
				if( DirectoryNode.SubDirectoriesAdded == false)
				{
					AddDirectories(DirectoryNode);
				}
			}
		}

		private void treeViewFolders_AfterSelect(object source, TreeViewEventArgs e)
		{
			try
			{
				// _bSelectingTreeNode protects us from check events generated
				// by selecting a direcotry
				_bSelectingTreeNode = true;

				this.Cursor = Cursors.WaitCursor;
				// Create an ArrayList to hold selected POSITIONAL children.
				string fullPathName = null;

				if(_workingFolderMode)
				{
					fullPathName = GetLocalFolderFromNode(treeViewFolders.SelectedNode);
				}
				else
				{
					fullPathName = GetFullPath(treeViewFolders.SelectedNode);
					
					// Fix for drive letter selection (ie C: is not equal to C:\)
					if(fullPathName.EndsWith(":"))
						fullPathName = fullPathName + "/";
				}

				listViewFiles.BeginUpdate();
				listViewFiles.Items.Clear();
				try
				{
					string[] fileList = Directory.GetFiles(fullPathName);
					ListViewItem[] liObjects = new ListViewItem[fileList.Length + 1];
					int currentIndex = 0;
					foreach(string filename in fileList)
					{
						if( ! FileExistsInRepository(treeViewFolders.SelectedNode, Path.GetFileName(filename) ) )
						{
							FileInfo fi = new FileInfo(filename);
							ListViewItem SkinnyListItem = 
								new ListViewItem( new string[] {
															  fi.Name, 
													VaultLib.Misc.GetPrettyFileSize(fi.Length),
															  fi.LastWriteTime.ToString()});
							
							SkinnyListItem.Tag = fi.FullName;

							SetFileCheckedState(SkinnyListItem, e.Node);

							// AddRange doesn't work correctly in Version 1.1
							if(System.Environment.Version.Major < 2 )
								liObjects[currentIndex++] = SkinnyListItem;
							else
								listViewFiles.Items.Add(SkinnyListItem);
						}

					}

					// For Version .NET Version 1.1
					if(System.Environment.Version.Major < 2 )
						listViewFiles.Items.AddRange(liObjects);

				}
				catch
				{
					// This may be a problem, but system drives sometimes
					// don't allow files to be obtained, thus making it impossible to see
					// any directories
				}
				finally
				{
					this.listViewFiles.EndUpdate();
				}
				if(this.SelectionChanged != null)
					this.SelectionChanged(source, e);
			}
			finally
			{
				this.Cursor = Cursors.Default;
				_bSelectingTreeNode = false;
			}

		}

		private void treeViewFolders_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Same guard for the file checkbox refresh at the end of this handler and inside
				// the pending-list updates.
				_bCheckingTreeNode = true;

				// Working Folder Mode means that the user is trying to add whole working folders
				if(_workingFolderMode)
					UpdatePendingList_WorkingFolderMode(e.Node);

				// Normal (non-working folder) navigation (selecting subfolders).
				else 
				{
					ListViewItem liPendingListItem = null;

					// Adding a folder can cause weird  inclusion conflicts with files and folders that are already
					// included.  For example: If
					//		Parent folder is already included
					//		The user checks, then unchecks the subfolder

					// If the pending change set has a conflicting item, we should uncheck ourselves and tell the user to refine his
					// selection
					liPendingListItem = PendingItemPossibleConflict(e.Node);
					if(liPendingListItem != null)
					{
						SetFolderCheckStateRecursive(e.Node, null);
						SetFolderCheckStateUpward(e.Node.Parent, liPendingListItem);

						string strNodeConflict = string.Format(Resources.DialogStrings.GetString("FormAddFiles_PossibleNodeConflict"), liPendingListItem.Text);
						MessageBox.Show(strNodeConflict);
					}
					// Root nodes may need confirmation
					else
					{
						// Tag is read as the node's state before this check. The root confirmation
						// is asked only when a root moves away from Unchecked.
						TriStateTreeView.CheckState lastState = (TriStateTreeView.CheckState)e.Node.Tag;
						if( e.Node.Parent == null && lastState == TriStateTreeView.CheckState.Unchecked)
						{
							MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
							DialogResult result = MessageBox.Show(null, Resources.DialogStrings.GetString("FormAddFiles_RootConfirm"), "Confirm", buttons);
							if(result == DialogResult.Cancel)
							{
								this.treeViewFolders.SetChecked(e.Node, TriStateTreeView.CheckState.Unchecked);
								return;
							}
						}

						liPendingListItem = FindPendingItem(e.Node);

						// We call this even if liPendingListItem == null because we may need to add a new path
						UpdatePendingList(e.Node, ref liPendingListItem);

						SetFolderCheckStateRecursive(e.Node, liPendingListItem);
						SetFolderCheckStateUpward(e.Node.Parent, liPendingListItem);
					}
				}

				// Inclusion may have changed, so the visible file checkboxes are refreshed while
				// ItemCheck is still suppressed.
				foreach(ListViewItem li in this.listViewFiles.Items)
				{
					this.SetFileCheckedState(li, e.Node);
				}

			} 
			catch(System.Exception x)
			{
				MessageBox.Show(x.Message);
			}
			finally
			{
				_bCheckingTreeNode = false;
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns the first pending item whose path equals the node's path or is an ancestor of
		/// it. Working folder mode compares repository paths with "/"; disk mode compares disk
		/// paths with "\".
		/// </summary>
		private ListViewItem FindPendingItem(TreeNode Node)
		{
			ListViewItem liPendingItem = null;
			string tag = null;
				
			if(_workingFolderMode)
			{
				string repositoryPath = GetRepositoryPathString(GetFullPath(Node));

				foreach(ListViewItem li in _pendingListView.Items)
				{	
					ChangeSetItem ci = (ChangeSetItem)li.Tag;
					if(ci.Type == ChangeSetItemType.AddPartialFolder)
					{
						tag = ((ChangeSetItem_AddPartialFolder)ci).RepositoryPath;
					}
					else if(ci.Type == ChangeSetItemType.AddFile)
					{
						tag = ((ChangeSetItem_AddFile)ci).RepositoryPath;
					}
						
					if( repositoryPath.Equals(tag) || 
						repositoryPath.StartsWith(tag + "/")
						)
					{
						liPendingItem = li;
						break;
					}
				}
			}
			else
			{
				string diskPath = GetFullPath(Node);

				foreach(ListViewItem li in _pendingListView.Items)
				{	
					ChangeSetItem ci = (ChangeSetItem)li.Tag;
					if(ci.Type == ChangeSetItemType.AddPartialFolder)
					{
						tag = ((ChangeSetItem_AddPartialFolder)ci).DiskFolder;
					}
					else if(ci.Type == ChangeSetItemType.AddFile)
					{
						tag = ((ChangeSetItem_AddFile)ci).DiskFile;
					}

					string compareTag = tag;
					// A drive root such as "C:\" already ends in a backslash, so adding one would
					// give "C:\\" and match nothing.
					if(!compareTag.EndsWith("\\"))
						compareTag = tag + "\\";

					if( diskPath.Equals(tag) || 
						diskPath.StartsWith(compareTag) )
					{
						liPendingItem = li;
						break;
					}
				}
			}
			return liPendingItem;
		}

		/// <summary>
		/// PendingItemPossibleConflict
		/// </summary>
		// Check to see if a pending item exists superceding the current node
		private ListViewItem PendingItemPossibleConflict(TreeNode Node)
		{
			// Get the disk path of the potential conflict item
			string filteredName = GetLocalFolderFromNode(Node);

			ListViewItem liConflict = null;

			// DiskFile and DiskFolder pending items always have this format: "c:/directory/file/folder"
			// This enables us to use a simple .StartsWith search to determine conflicts
			foreach(ListViewItem li in this._pendingListView.Items)
			{
				// The backslash makes this match only pending items strictly below the folder,
				// never the folder's own item.
				if(li.Text.StartsWith(filteredName + '\\'))
				{
					liConflict = li;
					break;
				}
			}
			return liConflict;
		}

		private void UpdatePendingList_WorkingFolderMode(TreeNode Node)
		{
			string repositoryPath = GetRepositoryPathString(GetFullPath(Node));
			string compareRepositoryPath;

			// Remove all included files from the selected working folder
			foreach(ListViewItem liCurPendingItem in new ArrayList(_pendingListView.Items))
			{		
				// All working folder ListViewItems contain ChangeSetItem_AddFile as their tag
				compareRepositoryPath = ((ChangeSetItem_AddFile)liCurPendingItem.Tag).RepositoryPath;

				// The files' paths are the folder's path, "/" and their names (AddWorkingFilesToPendingList),
				// so a sibling folder whose name begins with this one's ("$/sub", "$/subx") keeps its files.
				if (compareRepositoryPath.StartsWith(repositoryPath + "/"))
				{
					_pendingListView.Items.Remove(liCurPendingItem);
				}
			}

			TriStateTreeView.CheckState nodeState = treeViewFolders.GetChecked(Node);
			if(nodeState != TriStateTreeView.CheckState.Unchecked)
			{
				TriStateTreeView.CheckState lastState = (TriStateTreeView.CheckState)Node.Tag;

				// Select everything in this folder.  By passing the state, we avoid
				// jumping around the tree and setting states that haven't changed yet.
				if(lastState == TriStateTreeView.CheckState.Mixed)
					nodeState = TriStateTreeView.CheckState.Checked;
				else
					nodeState = TriStateTreeView.CheckState.Mixed;

				nodeState = AddWorkingFilesToPendingList(Node, nodeState);
			}

		}

		private TriStateTreeView.CheckState AddWorkingFilesToPendingList(TreeNode Node, TriStateTreeView.CheckState theNodeState)
		{	
			string localWorkingFolder = GetLocalFolderFromNode(Node);

			bool bChildChecked = false, bChildUnchecked = false;

			if(localWorkingFolder != null)
			{

				if( Directory.Exists(localWorkingFolder) )
				{
					DirectoryInfo di = new DirectoryInfo(localWorkingFolder);

					foreach(FileInfo fi in di.GetFiles())
					{
						// Don't add this file if it's already part of the vault repository--ie.'
						// if it exists at the root folder.  --this is a limitation
						if( ! FileExistsInRepository(Node, fi.Name) ) 
						{
							// Add the file if it's from a folder marked checked--ie ignore extensions
							if( theNodeState == TriStateTreeView.CheckState.Checked ||
                                (ApplyFileExclusionRules(fi.FullName) && !FileExistsInRepository(Node, fi.Name))    )
							{
								string repositoryPath = GetRepositoryPathString(GetFullPath(Node)) + '/' + fi.Name;
								string properties = GetFilePropertiesString(fi.FullName);

								ChangeSetItem_AddFile ci = new ChangeSetItem_AddFile(VaultDateTime.Now, string.Empty, properties, fi.FullName, repositoryPath);
								ListViewItem li = new ListViewItem();
								li.Text = fi.FullName;
								li.SubItems.Add(properties);
								li.SubItems.Add(ci.DisplayRepositoryPath);
								li.Tag = ci;
		
								_pendingListView.Items.Add(li);
								bChildChecked = true;
							}
							else
								bChildUnchecked = true;
						}
					}
				}

				foreach(TreeNode tn in Node.Nodes)
				{
					TriStateTreeView.CheckState childState = AddWorkingFilesToPendingList(tn, theNodeState);
					if (childState == TriStateTreeView.CheckState.Checked)
					{
						bChildChecked = true;
					}
					else if (childState == TriStateTreeView.CheckState.Unchecked)
					{
						bChildUnchecked = true;
					}
					else if (childState == TriStateTreeView.CheckState.Mixed)
					{
						bChildChecked = true;
						bChildUnchecked = true;
					}
				}
			}

			// No unchecked child, including a folder with no files or subfolders, gives Checked.
			// Both kinds give Mixed, and only unchecked children give Unchecked.
			if (bChildChecked && bChildUnchecked)
				theNodeState = TriStateTreeView.CheckState.Mixed;
			else if (!bChildUnchecked)
				theNodeState = TriStateTreeView.CheckState.Checked;
			else
				theNodeState = TriStateTreeView.CheckState.Unchecked;


			// Sets only this node so the states just computed for its children are not
			// overwritten.
			this.treeViewFolders.SetCheckedThisNodeOnly(Node, theNodeState);

			return theNodeState;
		}

		private void UpdatePendingList(TreeNode Node, ref ListViewItem PendingListItem)
		{
			ChangeSetItem_AddPartialFolder AddPartialFolder_ci = null;
			TriStateTreeView.CheckState theNodeState = treeViewFolders.GetChecked(Node);
			string strPendingProperties = null;
			string strName = Node.Text;			
			string strDiskFolder = GetFullPath(Node);
			string strRepositoryPath = "";

			if( PendingListItem != null)
			{
				AddPartialFolder_ci = ((ChangeSetItem_AddPartialFolder)PendingListItem.Tag);
				strRepositoryPath = GetRepositoryPathString((ChangeSetItem_AddPartialFolder)PendingListItem.Tag, Node);
			}

			// Check check all child nodes
			if(theNodeState == TriStateTreeView.CheckState.Checked)
			{
				// A new partial folder is created only when no enclosing pending item exists. A
				// missing disk folder shows a message and adds nothing.
				if(AddPartialFolder_ci == null)
				{
					if(!Directory.Exists(strDiskFolder))
					{
						string errorString = string.Format(Resources.DialogStrings.GetString("FormAddFiles_WorkingFolderNoExist"), strDiskFolder);
						MessageBox.Show(errorString);
						return;
					}

					strName = Node.Text;
					// Builds the repository folder name from the node text. A drive "C:" gives
					// "C", a UNC root "\\server\share" gives "share", and other text with a colon
					// keeps its last path component.
					if (strName.LastIndexOf(":") > 0)
					{
						if(strName.LastIndexOf(":") == strName.Length - 1)
							strName = strName.TrimEnd(':');
						else
							strName = Path.GetFileName(strName);
					}
					else if(strName[0] == '\\')
						strName = Path.GetFileName(strName);

								

					strRepositoryPath = _rootVaultFolder.FullPath + "/" + strName;

					AddPartialFolder_ci = new ChangeSetItem_AddPartialFolder(VaultDateTime.Now, string.Empty, strPendingProperties, strDiskFolder, strRepositoryPath);
					// If the folder cannot be read, the pending item is still added, showing the
					// unreadable-properties text.
					try
					{
						DirectoryInfo di = new DirectoryInfo(strDiskFolder);
						CreateInclusionList(di, Node, ref AddPartialFolder_ci);
						strPendingProperties = GetInclusionProperties(AddPartialFolder_ci);
					}
					catch(System.Exception x)
					{
						string s = x.Message;
						strPendingProperties = Resources.DialogStrings.GetString("FormAddFiles_FilePropertiesUnreadable");
					}

					AddPartialFolder_ci.Properties = strPendingProperties;

					ListViewItem li = new ListViewItem();
					li.Text = strDiskFolder;
					li.SubItems.Add(strPendingProperties);
					li.SubItems.Add(AddPartialFolder_ci.DisplayRepositoryPath);
					li.Tag = AddPartialFolder_ci;
					PendingListItem = li;
					_pendingListView.Items.Add(li);
				}
				else
				{
					// The node has previously been marked as mixed
					TriStateTreeView.CheckState lastState = (TriStateTreeView.CheckState)Node.Tag;
					// Re-checking a Mixed node includes everything beneath it. A node that was
					// Unchecked goes through the Mixed pass, so the exclusion rules apply again.
					if(lastState == TriStateTreeView.CheckState.Mixed && AddPartialFolder_ci != null)
					{
						if(UpdateInclusionList(strRepositoryPath, theNodeState, ref AddPartialFolder_ci, ref strPendingProperties))
						{
							PendingListItem.SubItems[1].Text = strPendingProperties;
							AddPartialFolder_ci.Properties = PendingListItem.SubItems[1].Text;
						}
					}
					// The node has previously been marked as unchecked
					else if(lastState == TriStateTreeView.CheckState.Unchecked)
					{
						if(UpdateInclusionList(strRepositoryPath, TriStateTreeView.CheckState.Mixed, ref AddPartialFolder_ci, ref strPendingProperties))
						{
							PendingListItem.SubItems[1].Text = strPendingProperties;
							AddPartialFolder_ci.Properties = PendingListItem.SubItems[1].Text;
						}
					}
				}
			}

			//// The user unchecked this node
			else if(theNodeState == TriStateTreeView.CheckState.Unchecked && AddPartialFolder_ci != null)
			{
				if(UpdateInclusionList(strRepositoryPath, theNodeState, ref AddPartialFolder_ci, ref strPendingProperties))
				{
					PendingListItem.SubItems[1].Text = strPendingProperties;
					AddPartialFolder_ci.Properties = PendingListItem.SubItems[1].Text;
				}

				// Remove node
				if(strDiskFolder.Equals(PendingListItem.Text))
				{
					_pendingListView.Items.Remove(PendingListItem);
				}
			}
		}

		/// <summary>
		/// UpdateInclusionList
		/// </summary>
		private bool UpdateInclusionList(string StartNodePath, TriStateTreeView.CheckState theNodeState, ref ChangeSetItem_AddPartialFolder PendingItem, ref string strPendingProperties)
		{
			bool bPendingListItemExists = false;
			// FolderCount, FileCount and TotalSize must stay in step with the bInclude flags.
			// Every flip below adjusts them by one entry or by that file's size, and entries
			// already in the target state are left alone.
			SortedList inclusionList = PendingItem.InclusionList;
			string excludedBaseDirectory = null;

			// Make sure the path ends in a slash... we don't want anything that is
			// just similar to the current node
			if(!StartNodePath.EndsWith("/"))
				StartNodePath = StartNodePath + '/';

			// Find first matching node
			int index = inclusionList.IndexOfKey(StartNodePath);
			if(index > -1)
			{
				bPendingListItemExists = true;

				// Search up to end of list for consecutive matches
				for(; inclusionList.Count > index; index++)
				{
					string strInclusionKey = (string)inclusionList.GetKey(index);
					if(!strInclusionKey.StartsWith(StartNodePath))
						break;

					PartialFolderItem pfi = (PartialFolderItem)inclusionList.GetByIndex(index);
					// Remove node from inclusion list
					if(theNodeState == TriStateTreeView.CheckState.Unchecked)
					{
						if(pfi != null  && pfi.bInclude == true)
						{
							pfi.bInclude = false;
							if(pfi.bIsFolder)
							{
								PendingItem.FolderCount--;
							}
							else
							{
								PendingItem.TotalSize -= pfi.lFileSize;
								PendingItem.FileCount--;
							}
						}
					}
					// Set Node for inclusion
					else if(theNodeState == TriStateTreeView.CheckState.Checked)
					{
						if(pfi != null  && pfi.bInclude == false)
						{
							pfi.bInclude = true;
							if(pfi.bIsFolder)
							{
								PendingItem.FolderCount++;
							}
							else
							{
								PendingItem.TotalSize += pfi.lFileSize;
								PendingItem.FileCount++;
							}
						}

					}
					// This is complicated because we may be checking part of the tree that
					// was originally checked.  This means that the User has includeded something
					// explicitly by putting it on a previous tree update, and that we can't overwrite
					// it.  When a user explicitly selects a node that was previously included via
					// inclusion rules, we need to remove the inclusion rule and also, include each child
					// node (recursively children).  We need to make sure that we don't descend into any
					//	child nodes that are inclusive through rule parsing because we'll also include them
					// through _AfterCheck recursion.  This is easily accomplished via tha 
					// 'excludedBaseDirectory' member.
					else if(theNodeState == TriStateTreeView.CheckState.Mixed)
					{
						// Is this an explicit and excluded inclusion?
						if( pfi != null && pfi.bInclude == false)
						{
							// New node has been checked, or we're not in a part of the tree that's been excluded--should we show this?
							if(excludedBaseDirectory == null || !strInclusionKey.StartsWith(excludedBaseDirectory) )
							{
								// Folder
								if(pfi.bIsFolder)
								{
									if(strInclusionKey.Equals(StartNodePath))
										pfi.bInclude = true;
									else
										pfi.bInclude = ApplyFolderExclusionRules(strInclusionKey);

									if(pfi.bInclude)
										PendingItem.FolderCount++;
									else
										excludedBaseDirectory = strInclusionKey;

								}
								// File
								else
								{
									pfi.bInclude = ApplyFileExclusionRules(strInclusionKey);
									if(pfi.bInclude)
									{
										PendingItem.TotalSize += pfi.lFileSize;
										PendingItem.FileCount++;
									}
								}
							}
						}
					}

				}

				// Update strPendingProperties
				strPendingProperties = GetInclusionProperties(PendingItem);
			}

			return bPendingListItemExists;
		}

		private string GetInclusionProperties(ChangeSetItem_AddPartialFolder ci)
		{
			string s;
			if(_workingFolderMode)
			{
				s = string.Format(Resources.DialogStrings.GetString("FormAddFiles_GetFolderPropsFormattedStringWFMode"),
					VaultLib.Misc.GetPrettyFileSize(ci.TotalSize),
					ci.FileCount.ToString());
			}
			else
			{
				s = string.Format(Resources.DialogStrings.GetString("FormAddFiles_GetFolderPropsFormattedString"),
					VaultLib.Misc.GetPrettyFileSize(ci.TotalSize),
					ci.FileCount.ToString(),
					ci.FolderCount.ToString());
			}
			return s;
		}

		private string GetFilePropertiesString(string path)
		{
			try
			{
				FileInfo fi = new FileInfo(path);
				return VaultLib.Misc.GetPrettyFileSize(fi.Length);
			}
			catch
			{
				return Resources.DialogStrings.GetString("FormAddFiles_FilePropertiesUnreadable");
			}
		}


		/// <summary>
		/// Create an inclusion list that contains all folders AND files
		/// </summary>
		private void CreateInclusionList(DirectoryInfo di, TreeNode Node, ref ChangeSetItem_AddPartialFolder ci)
		{
			CreateInclusionListRecurse(di, Node, ref ci, TriStateTreeView.CheckState.Checked, false);	
		}

		private void CreateInclusionListRecurse(DirectoryInfo di, TreeNode Node, ref ChangeSetItem_AddPartialFolder ci, TriStateTreeView.CheckState NodeState, bool bPropagateNodeState)
		{
			SortedList inclusionList = ci.InclusionList;
			PartialFolderItem childItem = null;
			bool bInclude = false;
			bool IsFolder = true;
			long lFileSize = 0;

			// Working folder mode needs to include all folders.  {We could in non-working folder mode too}
			lFileSize = 0;
			// Transparent means the exclusion rules decide. The first call passes Checked with no
			// propagation, so the root is always included and its children arrive as Transparent.
			// A folder that fails the rules turns Unchecked and propagates that, so everything
			// beneath it is excluded too.
			if(NodeState == TriStateTreeView.CheckState.Transparent)
			{
				if(ApplyFolderExclusionRules(di.FullName))
				{
					bInclude = true;
				}
				else
				{
					NodeState = TriStateTreeView.CheckState.Unchecked;
					bPropagateNodeState = true;
				}
			}
			else
			{
				bInclude = (NodeState == TriStateTreeView.CheckState.Unchecked) ? false : true;
			}

			childItem = new PartialFolderItem(bInclude, IsFolder, lFileSize, di.FullName + "/");
			// Folder keys end in "/" and file keys do not. That lets IndexOfKey(path + "/") find a
			// folder's own entry, which starts the run of its contents.
			inclusionList.Add(GetRepositoryPathString(ci, Node) + "/", childItem);

			if(bInclude)
				ci.FolderCount++;

			// Propagate the NodeState if we're not in mixed mode and we haven't
			// already set it 
			if(!bPropagateNodeState)
				NodeState = TriStateTreeView.CheckState.Transparent;

			// Recurse Tree  
			if( ((DirectoryNode)Node).SubDirectoriesAdded == false)
				AddSubDirectories((DirectoryNode)Node);

			foreach(DirectoryNode childNode in Node.Nodes)
			{
				if(childNode.SubDirectoriesAdded == false)
					AddSubDirectories(childNode);

				DirectoryInfo childDi = new DirectoryInfo((GetFullPath(childNode)));
				CreateInclusionListRecurse(childDi, childNode, ref ci, NodeState, bPropagateNodeState);
			}

			// Recurse Files
			if(di.Exists)
			{
				foreach(FileInfo fi in di.GetFiles())
				{	
					// Make sure we don't add existing files 
					if(!FileExistsInRepository(Node, fi.Name))
					{		
						// Determine checked state of child
						if(bPropagateNodeState == true && NodeState != TriStateTreeView.CheckState.Transparent)
						{
							bInclude = (NodeState == TriStateTreeView.CheckState.Unchecked) ? false : true;
						}
						else
						{
							if(ApplyFileExclusionRules(fi.FullName))
							{
								bInclude = true;
								ci.TotalSize += fi.Length;
								ci.FileCount++;
							}
							else
								bInclude = false;
						}

						IsFolder = false;
						lFileSize = fi.Length;
						string strKey = GetRepositoryPathString(ci, Node) + '/' + fi.Name;

						childItem = new PartialFolderItem(bInclude, IsFolder, lFileSize, fi.FullName);
						inclusionList.Add(strKey, childItem);
					}
				}
			}
		}

		/// <summary>
		/// Returns true to include. Each pattern is matched case-insensitively against the name
		/// only, any match excludes, and a null list includes everything.
		/// </summary>
		private bool ApplyFolderExclusionRules(string folderFullPath)
		{
			// Trailing separators are trimmed so Path.GetFileName returns the folder's own name,
			// for example "C:\src\obj\" → "obj".
			folderFullPath = folderFullPath.TrimEnd('\\', '/');

			if(_folderExclusionList != null)
			{
				foreach(string s in _folderExclusionList)
				{
					string wildFileName = s.Trim();
					Wildcard wildCard = new Wildcard(wildFileName);

					// Get the file name from the path string
					if(Regex.IsMatch(Path.GetFileName(folderFullPath), wildCard.ToRegex(true), RegexOptions.IgnoreCase) )
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true to include. It matches the file name only, case-insensitively, and a null
		/// list includes everything.
		/// </summary>
		private bool ApplyFileExclusionRules(string fileFullPath)
		{
			if(_fileExclusionList != null)
			{
				foreach(string s in _fileExclusionList)
				{
					string wildFileName = s.Trim();
					Wildcard wildCard = new Wildcard(wildFileName);

					// Get the file name from the path string
					if(Regex.IsMatch(Path.GetFileName(fileFullPath), wildCard.ToRegex(true), RegexOptions.IgnoreCase) )
						return false;
				}
			}

			return true;
		}

		#endregion

		#region File pendlist stuff
		private bool SetFileCheckedState(ListViewItem liFile, TreeNode Node)
		{
			// If the injected view item exists in the file list, see if its checked
			bool bItemChecked = false;
			bool bInInclusionList = false;
			foreach(ListViewItem li in _pendingListView.Items)
			{
				ChangeSetItem ci = (ChangeSetItem)li.Tag;
				if(ci.Type == ChangeSetItemType.AddPartialFolder)
				{
					SortedList inclusionList = ((ChangeSetItem_AddPartialFolder)ci).InclusionList;
					string repositoryPath = GetRepositoryPathString((ChangeSetItem_AddPartialFolder)ci, Node) + '/' + Path.GetFileName((string)liFile.Tag);
					
					// The file is looked up by its repository key relative to each partial folder.
					// The first partial folder holding an entry decides, and an AddFile item with
					// the same disk path checks the file.
					PartialFolderItem pfi = (PartialFolderItem)inclusionList[repositoryPath];
					if(pfi != null)
					{
						bInInclusionList = true;
						if(pfi.bInclude && liFile.Checked == false)
						{
							liFile.Checked = true;
							bItemChecked = true;
							break;
						}
						else if(pfi.bInclude == false && liFile.Checked == true)
						{
							liFile.Checked = false;
							bItemChecked = false;
							break;
						}
						// Stops at the first partial folder that knows this file, even when the
						// checkbox already matches.
						break;
					}
				}
				else if (ci.Type == ChangeSetItemType.AddFile && li.Text.Equals((string)liFile.Tag))
				{
					bInInclusionList = true;
					if(liFile.Checked ==false)
						liFile.Checked = true;
					bItemChecked = liFile.Checked;
				}
			}

			// Clear the file checked state if its not in the inclusion list
			if(!bInInclusionList)
				liFile.Checked = false;

			return bItemChecked;
		}
		#endregion File List Stuff
		#region Tree State

		/// <summary>
		/// Children are set before their parent, and each call sets only its own node. A pending
		/// item passed in is reused for the whole subtree; null makes each node look up its own.
		/// </summary>
		private void SetFolderCheckStateRecursive(TreeNode Node, ListViewItem PendingListItem)
		{
			if(PendingListItem == null)
				PendingListItem = FindPendingItem(Node);
			
			// Find child containing selected pending items.  !!!WARNING CHEEZY ALGORITHM!!!
			foreach(TreeNode tn in Node.Nodes)
			{
				SetFolderCheckStateRecursive(tn, PendingListItem);
			}

			TriStateTreeView.CheckState theNodeState;
			if(PendingListItem == null)
				theNodeState = TriStateTreeView.CheckState.Unchecked;
			else
				theNodeState = DetermineFolderCheckState(Node, PendingListItem);
			
			this.treeViewFolders.SetCheckedThisNodeOnly(Node, theNodeState);
		}

		private void SetFolderCheckStateUpward(TreeNode Node, ListViewItem StopPendingListItem)
		{
			if(Node == null)
				return;

			string pendingPath = null;

			string workingFolderPath = this.GetLocalFolderFromNode(Node);

			// Do the normal state descending
			if(StopPendingListItem != null)
				pendingPath = StopPendingListItem.Text;

			// Nodes above the pending folder (all of them when there is none) are unchecked, the others take their state from the pending item
			if(Node != null && pendingPath != null && (!pendingPath.StartsWith(workingFolderPath) || pendingPath.Equals(workingFolderPath)))
			{
				TriStateTreeView.CheckState nodeState = DetermineFolderCheckState(Node, StopPendingListItem);
				this.treeViewFolders.SetCheckedThisNodeOnly(Node, nodeState);
				SetFolderCheckStateUpward(Node.Parent, StopPendingListItem);
			}
			else
			{
				while(Node != null)
				{
					// Explictly uncheck the node
					this.treeViewFolders.SetCheckedThisNodeOnly(Node, TriStateTreeView.CheckState.Unchecked);
					Node = Node.Parent;
				}
			}
		}

		private void SetWorkingFolderCheckStateUpward(TreeNode Node)
		{
			TriStateTreeView.CheckState nodeState, oldState, tempState;
			bool bChildUC = false;
			bool bChildC = false;
			
			oldState = this.treeViewFolders.GetChecked(Node);
			nodeState = oldState;
			
			foreach(TreeNode tn in Node.Nodes)
			{
				tempState = this.treeViewFolders.GetChecked(tn);
				if(tempState == TriStateTreeView.CheckState.Mixed)
				{
					bChildC = true;
					bChildUC = true;
				}
				else if(tempState == TriStateTreeView.CheckState.Unchecked)
				{
					bChildUC = true;
				}
				else if(tempState == TriStateTreeView.CheckState.Checked)
				{
					bChildC = true;
				}
			}

			string localWorkingFolder = GetLocalFolderFromNode(Node);

			if(localWorkingFolder != null && Directory.Exists(localWorkingFolder) )
			{
				DirectoryInfo di = new DirectoryInfo(localWorkingFolder);
				bool bValidFile;

				foreach(FileInfo fi in di.GetFiles())
				{
					if( ! FileExistsInRepository(Node, fi.Name) ) 
					{
						bValidFile = false;

						foreach(ListViewItem li in this._pendingListView.Items)
						{
							if(li.Text.Equals(fi.FullName))
							{
								bValidFile = true;
								break;
							}
						}

						if(bValidFile == true)
							bChildC = true;
						else
							bChildUC = true;

						// Once both a checked and an unchecked file are seen, the state is Mixed,
						// so the rest of the scan is skipped.
						if(bChildUC == true)
						{
							if(bChildC == true)
								break;
						}
					}
				}
			}

			if (bChildC && bChildUC) nodeState = TriStateTreeView.CheckState.Mixed;
			else if (!bChildUC) nodeState = TriStateTreeView.CheckState.Checked;
			else nodeState = TriStateTreeView.CheckState.Unchecked;
			
			// Moves upward only while the state actually changes, so an unchanged parent ends the
			// recursion.
			if(nodeState != oldState)
			{
				this.treeViewFolders.SetCheckedThisNodeOnly(Node, nodeState);
				if(Node.Parent != null)
					SetWorkingFolderCheckStateUpward(Node.Parent);
			}

			return;
		}

		

		/// <summary>
		/// Scans the folder's own key and every key below it. Any included entry counts as checked
		/// and any excluded one as unchecked. A folder with no key, or no pending item, is
		/// Unchecked.
		/// </summary>
		private TriStateTreeView.CheckState DetermineFolderCheckState(TreeNode Node, ListViewItem PendingListItem)
		{
			TriStateTreeView.CheckState theNodeState = TriStateTreeView.CheckState.Unchecked;

			// If PendingListItem is NULL, we are in transparent mode
			if(PendingListItem == null)
				return theNodeState;

			ChangeSetItem ci = (ChangeSetItem)PendingListItem.Tag;
			if(ci.Type == ChangeSetItemType.AddPartialFolder)
			{
				SortedList inclusionList = ((ChangeSetItem_AddPartialFolder)ci).InclusionList;

				string key = GetRepositoryPathString((ChangeSetItem_AddPartialFolder)ci, Node) + '/';
				int index = inclusionList.IndexOfKey(key);
				if(index > -1)
				{
					bool bChildChecked = false;
					bool bChildUnchecked = false;

					// Search up to end of list for consecutive matches
					for(; inclusionList.Count > index; index++)
					{
						string keyName = (string)inclusionList.GetKey(index);
						if(!keyName.StartsWith(key))
							break;

						PartialFolderItem item = (PartialFolderItem)inclusionList.GetByIndex(index);
						if (item.bInclude) bChildChecked = true;
						else bChildUnchecked = true;

						if(bChildChecked == true)
						{
							if(bChildUnchecked == true)
								break;
						}
					}
					if (bChildChecked && bChildUnchecked) theNodeState = TriStateTreeView.CheckState.Mixed;
					else if (bChildChecked && !bChildUnchecked) theNodeState = TriStateTreeView.CheckState.Checked;
					else if (!bChildChecked)
						if (bChildUnchecked)
							theNodeState = TriStateTreeView.CheckState.Unchecked;
				}
			}
			return theNodeState;
		}
		#endregion

		public void UncheckItem(ListViewItem removedItem)
		{
			bool bItemChecked = false;
			TreeNode Node = null;
			ChangeSetItem pendingItem = (ChangeSetItem)removedItem.Tag;
	
			if(pendingItem.Type == ChangeSetItemType.AddPartialFolder)
			{
				Node = FindFolder(pendingItem.DisplayName);
				if(Node != null)
					this.treeViewFolders.SetChecked(Node, TriStateTreeView.CheckState.Unchecked);

				try
				{
					_bCheckingTreeNode = true;

					foreach(ListViewItem li in this.listViewFiles.Items)
					{
						this.SetFileCheckedState(li, this.treeViewFolders.SelectedNode);
					}
				}
				finally
				{
					_bCheckingTreeNode = false;
				}
			}
			// Ok, we are removing from this folder
			else if(pendingItem.Type == ChangeSetItemType.AddFile)
			{
				ChangeSetItem_AddFile file = (ChangeSetItem_AddFile)pendingItem;
				string strDirectory = GetRepositoryPathString(GetFullPath(this.treeViewFolders.SelectedNode));

				foreach(ListViewItem li in this.listViewFiles.Items)
				{
					// Only files shown for the selected folder can be unchecked directly.
					// Otherwise the owning folder node is found from the repository path and its
					// state is recomputed upward.
					string tag = strDirectory + '/' + li.Text;
					if(file.RepositoryPath.Equals(tag))
					{
						
						try
						{
							_bCheckingTreeNode = true;
							li.Checked = false;
							SetWorkingFolderCheckStateUpward(this.treeViewFolders.SelectedNode);
						}
						finally
						{
							_bCheckingTreeNode = false;
						}
						
						bItemChecked = true;
						break;
					}
				}

				// Traverse to previous folder in the tree
				if(!bItemChecked)
				{
					// Strips the file name and the root folder's parent path, so the result starts
					// at the root folder name. Example: root "$/a/b" turns "$/a/b/c/f.txt" into
					// "/b/c". FindFolder skips the empty leading part.
					string prevRelPath = file.RepositoryPath.Substring(0, file.RepositoryPath.LastIndexOf("/"));
					// Remove vaultclientroot folder
					if(_rootVaultFolder.Parent != null)
						prevRelPath = prevRelPath.Substring(_rootVaultFolder.Parent.FullPath.Length);

					// This is a root working folder
					if(prevRelPath.Length > 1)
						Node = FindFolder(prevRelPath);
					else
						Node = this.treeViewFolders.TopNode;

					if(Node != null)
						SetWorkingFolderCheckStateUpward(Node);
				}
			}
		}

		private void listViewFiles_DoubleClick(object sender, System.EventArgs e)
		{
			if(this.FileDoubleClick != null )
				this.FileDoubleClick(sender, e);
		}

		private void listViewFiles_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.Control && e.KeyCode == Keys.A)
			{
				this.listViewFiles.BeginUpdate();
				foreach(ListViewItem li in this.listViewFiles.Items)
				{
					li.Selected = true;
				}
				this.listViewFiles.EndUpdate();
			}
		}

		// Listview check marks track with PendingListView 
		private void listViewFiles_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Do nothing if...
			if(e.CurrentValue == e.NewValue || this._bCheckingTreeNode == true || this._bSelectingTreeNode == true )
				return;

			ListViewItem fileItem = this.listViewFiles.Items[e.Index];
			string currentFile = (string)fileItem.Tag;
			ListViewItem pendingItem = null;

			// A pending AddFile for the exact disk file is matched first. In disk mode the
			// enclosing partial folder is the fallback.
			foreach (ListViewItem chk in this._pendingListView.Items)
			{
				if(currentFile.Equals(chk.Text))
				{
					pendingItem = chk;
					break;
				}
			}
			//Attempt to find the parent pendingItem 
			if(!this._workingFolderMode && pendingItem == null)
			{
				pendingItem = FindPendingItem(this.treeViewFolders.SelectedNode);
			}

			string repositoryPath;
			if(this._workingFolderMode)
			{
				// This adds repostioryPath to vaultclientroot, with local directory names.  All paths in working
				// folder mode MUST start with VaultClientRootFolder name.
				repositoryPath = GetRepositoryPathString(GetFullPath(this.treeViewFolders.SelectedNode) + "/" + fileItem.Text);
			}
			else if(pendingItem == null || ((ChangeSetItem)pendingItem.Tag).Type == ChangeSetItemType.AddFile)
			{
				repositoryPath = _rootVaultFolder.FullPath + "/" + fileItem.Text;
			}
			else
			{
				repositoryPath = GetRepositoryPathString((ChangeSetItem_AddPartialFolder)pendingItem.Tag, this.treeViewFolders.SelectedNode) + '/' + fileItem.Text;
			}
			
			// Add file
			if(pendingItem == null && e.NewValue == CheckState.Checked)
			{
				string properties = GetFilePropertiesString(currentFile);
				ChangeSetItem_AddFile ci = new ChangeSetItem_AddFile(VaultDateTime.Now, string.Empty, properties, currentFile, repositoryPath);
				ListViewItem li = new ListViewItem();
				li.Text = currentFile;
				li.SubItems.Add(properties);
				li.SubItems.Add(ci.DisplayRepositoryPath);
				li.Tag = ci;
		
				this._pendingListView.Items.Add(li);
			}
			// Remove
			else
			{
				ChangeSetItem ci = (ChangeSetItem)pendingItem.Tag;
				if( ci.Type == ChangeSetItemType.AddFile &&
					currentFile.Equals(pendingItem.Text) &&  e.NewValue == CheckState.Unchecked  )
				{
					this._pendingListView.Items.Remove(pendingItem);
				}
				//  Add/Remove Inclusion List Entry
				else if( ci.Type == ChangeSetItemType.AddPartialFolder)
				{		
					ChangeSetItem_AddPartialFolder partialFolder_ci = (ChangeSetItem_AddPartialFolder)ci;
					SortedList inclusionList = partialFolder_ci.InclusionList;
					PartialFolderItem pfi = (PartialFolderItem)inclusionList[repositoryPath];

					// Add to inclusionlist
					if(e.NewValue == CheckState.Checked )
					{
						pfi.bInclude = true;
						partialFolder_ci.TotalSize += pfi.lFileSize;
						partialFolder_ci.FileCount++;

						// Add all parent folders to the list
						int pos = repositoryPath.LastIndexOf("/");
						string parentRepositoryKey = repositoryPath;
						while(pos > -1)
						{
							parentRepositoryKey = parentRepositoryKey.Substring(0, pos + 1);
							pfi = (PartialFolderItem)inclusionList[parentRepositoryKey];
							if(pfi == null || pfi.bInclude)
								break;

							pfi.bInclude = true;
							partialFolder_ci.FolderCount++;

							// The search starts at Length - 2 to skip the key's own trailing
							// slash. From "$/p/a/" this finds the slash at 3, giving "$/p/" next.
							pos = parentRepositoryKey.LastIndexOf("/", parentRepositoryKey.Length - 2);
						}
					}
					// Remove from inclusionlist
					else
					{
						pfi.bInclude = false;
						partialFolder_ci.TotalSize -= pfi.lFileSize;
						partialFolder_ci.FileCount--;
					}
						
					// Check folders above, set defaults for everything
					this.SetFolderCheckStateRecursive(this.treeViewFolders.SelectedNode, pendingItem);
					// Now check all folders up the tree, these may be above the root partial folder
					this.SetFolderCheckStateUpward(this.treeViewFolders.SelectedNode.Parent, pendingItem);

					pendingItem.SubItems[1].Text = GetInclusionProperties(partialFolder_ci);

					// Keeps the change set item's Properties equal to the text shown in the
					// pending list.
					if(ci.Properties != pendingItem.SubItems[1].Text && ci.Type == ChangeSetItemType.AddPartialFolder)
						((ChangeSetItem_AddPartialFolder)pendingItem.Tag).Properties = pendingItem.SubItems[1].Text;

				}

				// Update working folders
				if(this._workingFolderMode)
					this.SetWorkingFolderCheckStateUpward(this.treeViewFolders.SelectedNode);

			}
		}

		#region Under Development Properties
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
			SettingTable table       = new SettingTable();
			string ListViewFileName = "AddFileExplorer";

			table.SetString(ListViewFileName, "ListViewFiles", listViewFiles.GetSettingString() );
			// SetSettingTable reads the same section and key names, so the two must change
			// together.
			table.SetInt(ListViewFileName, "Split", splitter.SplitPosition);

			return table;
		}

		public virtual void SetSettingTable(SettingTable table)
		{
			string ListViewFileName = "AddFileExplorer";

			listViewFiles.SetSettingString(table.GetString(ListViewFileName, "ListViewFiles"));
			// A saved setting string must contain the "Split" value written by GetSettingTable.
			splitter.SplitPosition = table.GetInt(ListViewFileName, "Split");
		}
		#endregion
		#endregion
	} // End Class	
} // End Namespace
