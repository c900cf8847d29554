/*
 * Shows a properties dialog for one repository folder, with four tabs: general details, deleted
 * items, share links, and local backups of files in the folder tree. The constructor stores the
 * client instance, the folder and its properties. Load restores the last chosen tab and calls
 * LoadProperties, which fills the general tab, rebuilds the deleted-items list through
 * ListDeletedObjects and rebuilds the backup tree through LoadBackupTab. An undelete fetches fresh
 * properties and runs LoadProperties again. The backup tree holds folder, file and backup nodes
 * tagged with VaultClientFolder, BackupDirectory and BackupFile objects; rows the user queues from
 * it can be viewed, diffed, restored or deleted, and the tree is then pruned or refreshed.
 * BackupDirectory tags are disposed when the tree is rebuilt and when the form is disposed.
 */
namespace VaultClientPresentationLib
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data;
	using System.IO;

	using VaultLib;
	using VaultClientOperationsLib;
	using VaultClientUILib;

	/// <summary>
	/// Summary description for FormFolderProperties
	/// </summary>
	public class FormFolderProperties : FormDialogBase_Fixed
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the FormFolderProperties class.
		/// </summary>
		public FormFolderProperties(Hashtable inputParams) : this(
			(GUIClientInstance)inputParams[Properties.GUIClientInstance],
			(VaultFolderProperties)inputParams[Properties.VaultFolderProperties],
			(VaultClientFolder)inputParams[Properties.VaultClientFolder]) { }

		/// <summary>
		/// Fields are set before InitializeComponent, so they are ready when Load fires. The
		/// Hashtable overload casts the entry under each Properties key; a missing key yields null,
		/// and LoadProperties reports a null folder or null properties with a warning box.
		/// </summary>
		public FormFolderProperties(
			GUIClientInstance gci,
			VaultFolderProperties vProperties,
			VaultClientFolder folder
			)
		{
			_gci = gci;
			_vProperties = vProperties;
			_vFolder = folder;

			InitializeComponent();
			// Column 1 holds DeletionDate.ToString(), so it sorts as a date string. The list opens
			// sorted by that column.
			this.listViewDeletedObjects.SetSortType(0, SortedListView.SortType.UseItemComparison);
			this.listViewDeletedObjects.SetSortType(1, SortedListView.SortType.DateTimeString);
			this.listViewDeletedObjects.SortByColumnIndex(1, true);
		}
		#endregion Constructors

		#region Types
		/// <summary>
		/// Keys of the Hashtable taken by the first constructor; each one maps to the constructor
		/// argument of the matching type.
		/// </summary>
		public enum Properties
		{
			GUIClientInstance,
			VaultFolderProperties,
			VaultClientFolder
		}
		#endregion Types

		#region Route Properties
		#region object properties
		#region VaultDeletedObjects
		/// <summary>
		/// Result of the last ListDeletedObjects call. Each row of the deleted list also holds one
		/// of these objects in its Tag, and buttonUndelete_Click reads the Tags, not this array.
		/// </summary>
		private VaultDeletedObject[] _vDeletedObjects;
		/// <summary>
		/// The folder shown by the dialog. It stays fixed for the form's life, while _vProperties
		/// is replaced after each undelete.
		/// </summary>
		private VaultClientFolder _vFolder;
		private System.Windows.Forms.ContextMenu contextMenuLabel;
		private System.Windows.Forms.MenuItem copyPath;
		#endregion VaultDeletedObjects
		#endregion object properties
		#endregion Route Properties

		#region Founder Properties
		private SortedListView listViewDeletedObjects;
		private Label labelNoDeleted;
		private Label labelShareLinks;
		private TabPage tabPageBackups;
		/// <summary>
		/// Shared client instance. It also carries FolderPropertiesTab, so the chosen tab persists
		/// between dialogs that use the same instance.
		/// </summary>
		private GUIClientInstance _gci;
		private VaultFolderProperties _vProperties;
		/// <summary>
		/// Deleted-file count, and _deletedFolders below is the deleted-folder count. Both are
		/// reset in LoadProperties, raised in ListDeletedObjects and shown as the "(+ N deleted)"
		/// labels.
		/// </summary>
		private int _deletedFiles;
		private Panel panel1;
		private Panel panel2;
		private Panel panel3;
		private GroupBox groupBox1;
		private Label labelNumSubprojects;
		private Label labelSubprojects;
		private Label labelNumFiles;
		private Label labelFiles;
		private Label labelTreeSizeValue;
		private Label labelTreeSize;
		private Label label4;
		private Label labelDiskSpaceValue;
		private Panel panelBackupTree;
		private Panel panelBackupList;
		private SortedListView sortedListViewBackups;
		private ColumnHeader columnHeaderRelativePath;
		private ColumnHeader columnHeaderCreationDate;
		private ColumnHeader columnHeaderVersion;
		private Button buttonAdd;
		private Button buttonClear;
		private Button buttonDelete;
		private Button buttonRestore;
		private ContextMenu contextMenuBackup;
		private MenuItem menuItemClear;
		private MenuItem menuItemDiff;
		private MenuItem menuItemView;
		private MenuItem menuItemRestore;
		private MenuItem menuItemDelete;
		private MenuItem menuItemSelectAll;
		private MenuItem menuItemAdd;
		private SGTreeView treeViewBackups;
		private ImageList imageList1;
		private MenuItem menuItemAddAll;
        private int _deletedFolders;
		#endregion Founder Properties

		#region Controls
		private System.Windows.Forms.TabControl tabControlProperties;
		private System.Windows.Forms.TabPage tabPageGeneral;
		private System.Windows.Forms.TabPage tabPageDeletedItems;
		private System.Windows.Forms.TabPage tabPageLinks;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelFolderName;
		private System.Windows.Forms.CheckBox checkBoxCloak;
		private System.Windows.Forms.GroupBox groupBoxLatest;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Label labelDate;
		private System.Windows.Forms.Label labelVersionNumber;
		private System.Windows.Forms.Label labelVersionDate;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.Button buttonUndelete;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonClose;
		private ColumnHeader columnHeaderFile;
		private ColumnHeader columnHeaderDate;
		private ListBox listBoxShareLinks;
		#endregion Controls

		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		private bool _isDisposed = false;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The _isDisposed flag makes a second call skip the tree walk; ListDeletedObjects can
		/// dispose the form while it is still loading. The base Dispose runs on every call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_isDisposed)
			{
				if (disposing)
				{
					// Errors in the walk are swallowed, so components and the base form are still
					// disposed.
					try
					{
						//Free any unmanaged resources
						Stack<TreeNode> nStack = new Stack<TreeNode>();
						// Every node is pushed so that BackupDirectory tags at any depth are
						// disposed. Those objects may hold file-system watchers started in
						// GetBackupDirectory.
						foreach (TreeNode topNode in this.treeViewBackups.Nodes)
						{
							nStack.Push(topNode);
						}

						// Depth-first walk with an explicit stack, so deep folder nesting adds no
						// call depth.
						while (nStack.Count > 0)
						{
							TreeNode tn = nStack.Pop();
							if (tn.Tag != null && tn.Tag is BackupDirectory)
							{
								((BackupDirectory)tn.Tag).Dispose();
								// Clearing the Tag leaves no disposed BackupDirectory reachable
								// from the node.
								tn.Tag = null;
							}

							foreach (TreeNode child in tn.Nodes)
							{
								nStack.Push(child);
							}
						}
					}
					catch (Exception) { }

					// Dispose any managed resources.
					if (components != null)
					{
						components.Dispose();
					}
				}
				_isDisposed = true;
			}
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormFolderProperties));
			this.tabControlProperties = new System.Windows.Forms.TabControl();
			this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelNumSubprojects = new System.Windows.Forms.Label();
            this.labelSubprojects = new System.Windows.Forms.Label();
            this.labelNumFiles = new System.Windows.Forms.Label();
            this.labelFiles = new System.Windows.Forms.Label();
            this.labelTreeSizeValue = new System.Windows.Forms.Label();
            this.labelTreeSize = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelDiskSpaceValue = new System.Windows.Forms.Label();
            this.checkBoxCloak = new System.Windows.Forms.CheckBox();
            this.labelFolderName = new System.Windows.Forms.Label();
            this.contextMenuLabel = new System.Windows.Forms.ContextMenu();
            this.copyPath = new System.Windows.Forms.MenuItem();
            this.labelName = new System.Windows.Forms.Label();
            this.groupBoxLatest = new System.Windows.Forms.GroupBox();
            this.labelVersionDate = new System.Windows.Forms.Label();
            this.labelVersionNumber = new System.Windows.Forms.Label();
            this.labelDate = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelComment = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.tabPageDeletedItems = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelNoDeleted = new System.Windows.Forms.Label();
            this.listViewDeletedObjects = new VaultClientUILib.SortedListView();
            this.columnHeaderFile = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
            this.tabPageLinks = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.listBoxShareLinks = new System.Windows.Forms.ListBox();
            this.labelShareLinks = new System.Windows.Forms.Label();
            this.tabPageBackups = new System.Windows.Forms.TabPage();
            this.panelBackupList = new System.Windows.Forms.Panel();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.sortedListViewBackups = new VaultClientUILib.SortedListView();
            this.columnHeaderRelativePath = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderCreationDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.contextMenuBackup = new System.Windows.Forms.ContextMenu();
            this.menuItemAddAll = new System.Windows.Forms.MenuItem();
            this.menuItemAdd = new System.Windows.Forms.MenuItem();
            this.menuItemClear = new System.Windows.Forms.MenuItem();
            this.menuItemDiff = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.menuItemRestore = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
            this.panelBackupTree = new System.Windows.Forms.Panel();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.treeViewBackups = new VaultClientUILib.SGTreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonUndelete = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.tabControlProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxLatest.SuspendLayout();
            this.tabPageDeletedItems.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabPageLinks.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageBackups.SuspendLayout();
            this.panelBackupList.SuspendLayout();
            this.panelBackupTree.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlProperties
            // 
            this.tabControlProperties.AccessibleDescription = resources.GetString("tabControlProperties.AccessibleDescription");
            this.tabControlProperties.AccessibleName = resources.GetString("tabControlProperties.AccessibleName");
            this.tabControlProperties.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("tabControlProperties.Alignment")));
            this.tabControlProperties.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabControlProperties.Anchor")));
            this.tabControlProperties.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("tabControlProperties.Appearance")));
            this.tabControlProperties.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabControlProperties.BackgroundImage")));
            this.tabControlProperties.Controls.Add(this.tabPageGeneral);
            this.tabControlProperties.Controls.Add(this.tabPageDeletedItems);
            this.tabControlProperties.Controls.Add(this.tabPageLinks);
            this.tabControlProperties.Controls.Add(this.tabPageBackups);
            this.tabControlProperties.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabControlProperties.Dock")));
            this.tabControlProperties.Enabled = ((bool)(resources.GetObject("tabControlProperties.Enabled")));
            this.tabControlProperties.Font = ((System.Drawing.Font)(resources.GetObject("tabControlProperties.Font")));
            this.tabControlProperties.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabControlProperties.ImeMode")));
            this.tabControlProperties.Location = ((System.Drawing.Point)(resources.GetObject("tabControlProperties.Location")));
            this.tabControlProperties.Name = "tabControlProperties";
            this.tabControlProperties.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabControlProperties.RightToLeft")));
            this.tabControlProperties.SelectedIndex = 0;
            this.tabControlProperties.ShowToolTips = ((bool)(resources.GetObject("tabControlProperties.ShowToolTips")));
            this.tabControlProperties.Size = ((System.Drawing.Size)(resources.GetObject("tabControlProperties.Size")));
            this.tabControlProperties.TabIndex = ((int)(resources.GetObject("tabControlProperties.TabIndex")));
            this.tabControlProperties.Text = resources.GetString("tabControlProperties.Text");
            this.tabControlProperties.Visible = ((bool)(resources.GetObject("tabControlProperties.Visible")));
            this.tabControlProperties.SelectedIndexChanged += new System.EventHandler(this.tabControlProperties_SelectedIndexChanged);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.AccessibleDescription = resources.GetString("tabPageGeneral.AccessibleDescription");
            this.tabPageGeneral.AccessibleName = resources.GetString("tabPageGeneral.AccessibleName");
            this.tabPageGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageGeneral.Anchor")));
            this.tabPageGeneral.AutoScroll = ((bool)(resources.GetObject("tabPageGeneral.AutoScroll")));
            this.tabPageGeneral.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageGeneral.AutoScrollMargin")));
            this.tabPageGeneral.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageGeneral.AutoScrollMinSize")));
            this.tabPageGeneral.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageGeneral.BackgroundImage")));
            this.tabPageGeneral.Controls.Add(this.panel3);
            this.tabPageGeneral.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageGeneral.Dock")));
            this.tabPageGeneral.Enabled = ((bool)(resources.GetObject("tabPageGeneral.Enabled")));
            this.tabPageGeneral.Font = ((System.Drawing.Font)(resources.GetObject("tabPageGeneral.Font")));
            this.tabPageGeneral.ImageIndex = ((int)(resources.GetObject("tabPageGeneral.ImageIndex")));
            this.tabPageGeneral.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageGeneral.ImeMode")));
            this.tabPageGeneral.Location = ((System.Drawing.Point)(resources.GetObject("tabPageGeneral.Location")));
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageGeneral.RightToLeft")));
            this.tabPageGeneral.Size = ((System.Drawing.Size)(resources.GetObject("tabPageGeneral.Size")));
            this.tabPageGeneral.TabIndex = ((int)(resources.GetObject("tabPageGeneral.TabIndex")));
            this.tabPageGeneral.Text = resources.GetString("tabPageGeneral.Text");
            this.tabPageGeneral.ToolTipText = resources.GetString("tabPageGeneral.ToolTipText");
            this.tabPageGeneral.Visible = ((bool)(resources.GetObject("tabPageGeneral.Visible")));
            // 
            // panel3
            // 
            this.panel3.AccessibleDescription = resources.GetString("panel3.AccessibleDescription");
            this.panel3.AccessibleName = resources.GetString("panel3.AccessibleName");
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel3.Anchor")));
            this.panel3.AutoScroll = ((bool)(resources.GetObject("panel3.AutoScroll")));
            this.panel3.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel3.AutoScrollMargin")));
            this.panel3.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel3.AutoScrollMinSize")));
            this.panel3.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel3.BackgroundImage")));
            this.panel3.Controls.Add(this.groupBox1);
            this.panel3.Controls.Add(this.checkBoxCloak);
            this.panel3.Controls.Add(this.labelFolderName);
            this.panel3.Controls.Add(this.labelName);
            this.panel3.Controls.Add(this.groupBoxLatest);
            this.panel3.Controls.Add(this.labelComment);
            this.panel3.Controls.Add(this.textBoxComment);
            this.panel3.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel3.Dock")));
            this.panel3.Enabled = ((bool)(resources.GetObject("panel3.Enabled")));
            this.panel3.Font = ((System.Drawing.Font)(resources.GetObject("panel3.Font")));
            this.panel3.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel3.ImeMode")));
            this.panel3.Location = ((System.Drawing.Point)(resources.GetObject("panel3.Location")));
            this.panel3.Name = "panel3";
            this.panel3.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel3.RightToLeft")));
            this.panel3.Size = ((System.Drawing.Size)(resources.GetObject("panel3.Size")));
            this.panel3.TabIndex = ((int)(resources.GetObject("panel3.TabIndex")));
            this.panel3.Text = resources.GetString("panel3.Text");
            this.panel3.Visible = ((bool)(resources.GetObject("panel3.Visible")));
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
            this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
            this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
            this.groupBox1.Controls.Add(this.labelNumSubprojects);
            this.groupBox1.Controls.Add(this.labelSubprojects);
            this.groupBox1.Controls.Add(this.labelNumFiles);
            this.groupBox1.Controls.Add(this.labelFiles);
            this.groupBox1.Controls.Add(this.labelTreeSizeValue);
            this.groupBox1.Controls.Add(this.labelTreeSize);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.labelDiskSpaceValue);
            this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
            this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
            this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
            this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
            this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
            this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
            this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = resources.GetString("groupBox1.Text");
            this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
            // 
            // labelNumSubprojects
            // 
            this.labelNumSubprojects.AccessibleDescription = resources.GetString("labelNumSubprojects.AccessibleDescription");
            this.labelNumSubprojects.AccessibleName = resources.GetString("labelNumSubprojects.AccessibleName");
            this.labelNumSubprojects.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelNumSubprojects.Anchor")));
            this.labelNumSubprojects.AutoSize = ((bool)(resources.GetObject("labelNumSubprojects.AutoSize")));
            this.labelNumSubprojects.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelNumSubprojects.Dock")));
            this.labelNumSubprojects.Enabled = ((bool)(resources.GetObject("labelNumSubprojects.Enabled")));
            this.labelNumSubprojects.Font = ((System.Drawing.Font)(resources.GetObject("labelNumSubprojects.Font")));
            this.labelNumSubprojects.Image = ((System.Drawing.Image)(resources.GetObject("labelNumSubprojects.Image")));
            this.labelNumSubprojects.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumSubprojects.ImageAlign")));
            this.labelNumSubprojects.ImageIndex = ((int)(resources.GetObject("labelNumSubprojects.ImageIndex")));
            this.labelNumSubprojects.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelNumSubprojects.ImeMode")));
            this.labelNumSubprojects.Location = ((System.Drawing.Point)(resources.GetObject("labelNumSubprojects.Location")));
            this.labelNumSubprojects.Name = "labelNumSubprojects";
            this.labelNumSubprojects.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelNumSubprojects.RightToLeft")));
            this.labelNumSubprojects.Size = ((System.Drawing.Size)(resources.GetObject("labelNumSubprojects.Size")));
            this.labelNumSubprojects.TabIndex = ((int)(resources.GetObject("labelNumSubprojects.TabIndex")));
            this.labelNumSubprojects.Text = resources.GetString("labelNumSubprojects.Text");
            this.labelNumSubprojects.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumSubprojects.TextAlign")));
            this.labelNumSubprojects.Visible = ((bool)(resources.GetObject("labelNumSubprojects.Visible")));
            // 
            // labelSubprojects
            // 
            this.labelSubprojects.AccessibleDescription = resources.GetString("labelSubprojects.AccessibleDescription");
            this.labelSubprojects.AccessibleName = resources.GetString("labelSubprojects.AccessibleName");
            this.labelSubprojects.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelSubprojects.Anchor")));
            this.labelSubprojects.AutoSize = ((bool)(resources.GetObject("labelSubprojects.AutoSize")));
            this.labelSubprojects.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelSubprojects.Dock")));
            this.labelSubprojects.Enabled = ((bool)(resources.GetObject("labelSubprojects.Enabled")));
            this.labelSubprojects.Font = ((System.Drawing.Font)(resources.GetObject("labelSubprojects.Font")));
            this.labelSubprojects.Image = ((System.Drawing.Image)(resources.GetObject("labelSubprojects.Image")));
            this.labelSubprojects.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelSubprojects.ImageAlign")));
            this.labelSubprojects.ImageIndex = ((int)(resources.GetObject("labelSubprojects.ImageIndex")));
            this.labelSubprojects.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelSubprojects.ImeMode")));
            this.labelSubprojects.Location = ((System.Drawing.Point)(resources.GetObject("labelSubprojects.Location")));
            this.labelSubprojects.Name = "labelSubprojects";
            this.labelSubprojects.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelSubprojects.RightToLeft")));
            this.labelSubprojects.Size = ((System.Drawing.Size)(resources.GetObject("labelSubprojects.Size")));
            this.labelSubprojects.TabIndex = ((int)(resources.GetObject("labelSubprojects.TabIndex")));
            this.labelSubprojects.Text = resources.GetString("labelSubprojects.Text");
            this.labelSubprojects.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelSubprojects.TextAlign")));
            this.labelSubprojects.Visible = ((bool)(resources.GetObject("labelSubprojects.Visible")));
            // 
            // labelNumFiles
            // 
            this.labelNumFiles.AccessibleDescription = resources.GetString("labelNumFiles.AccessibleDescription");
            this.labelNumFiles.AccessibleName = resources.GetString("labelNumFiles.AccessibleName");
            this.labelNumFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelNumFiles.Anchor")));
            this.labelNumFiles.AutoSize = ((bool)(resources.GetObject("labelNumFiles.AutoSize")));
            this.labelNumFiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelNumFiles.Dock")));
            this.labelNumFiles.Enabled = ((bool)(resources.GetObject("labelNumFiles.Enabled")));
            this.labelNumFiles.Font = ((System.Drawing.Font)(resources.GetObject("labelNumFiles.Font")));
            this.labelNumFiles.Image = ((System.Drawing.Image)(resources.GetObject("labelNumFiles.Image")));
            this.labelNumFiles.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumFiles.ImageAlign")));
            this.labelNumFiles.ImageIndex = ((int)(resources.GetObject("labelNumFiles.ImageIndex")));
            this.labelNumFiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelNumFiles.ImeMode")));
            this.labelNumFiles.Location = ((System.Drawing.Point)(resources.GetObject("labelNumFiles.Location")));
            this.labelNumFiles.Name = "labelNumFiles";
            this.labelNumFiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelNumFiles.RightToLeft")));
            this.labelNumFiles.Size = ((System.Drawing.Size)(resources.GetObject("labelNumFiles.Size")));
            this.labelNumFiles.TabIndex = ((int)(resources.GetObject("labelNumFiles.TabIndex")));
            this.labelNumFiles.Text = resources.GetString("labelNumFiles.Text");
            this.labelNumFiles.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumFiles.TextAlign")));
            this.labelNumFiles.Visible = ((bool)(resources.GetObject("labelNumFiles.Visible")));
            // 
            // labelFiles
            // 
            this.labelFiles.AccessibleDescription = resources.GetString("labelFiles.AccessibleDescription");
            this.labelFiles.AccessibleName = resources.GetString("labelFiles.AccessibleName");
            this.labelFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelFiles.Anchor")));
            this.labelFiles.AutoSize = ((bool)(resources.GetObject("labelFiles.AutoSize")));
            this.labelFiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelFiles.Dock")));
            this.labelFiles.Enabled = ((bool)(resources.GetObject("labelFiles.Enabled")));
            this.labelFiles.Font = ((System.Drawing.Font)(resources.GetObject("labelFiles.Font")));
            this.labelFiles.Image = ((System.Drawing.Image)(resources.GetObject("labelFiles.Image")));
            this.labelFiles.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFiles.ImageAlign")));
            this.labelFiles.ImageIndex = ((int)(resources.GetObject("labelFiles.ImageIndex")));
            this.labelFiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelFiles.ImeMode")));
            this.labelFiles.Location = ((System.Drawing.Point)(resources.GetObject("labelFiles.Location")));
            this.labelFiles.Name = "labelFiles";
            this.labelFiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelFiles.RightToLeft")));
            this.labelFiles.Size = ((System.Drawing.Size)(resources.GetObject("labelFiles.Size")));
            this.labelFiles.TabIndex = ((int)(resources.GetObject("labelFiles.TabIndex")));
            this.labelFiles.Text = resources.GetString("labelFiles.Text");
            this.labelFiles.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFiles.TextAlign")));
            this.labelFiles.Visible = ((bool)(resources.GetObject("labelFiles.Visible")));
            // 
            // labelTreeSizeValue
            // 
            this.labelTreeSizeValue.AccessibleDescription = resources.GetString("labelTreeSizeValue.AccessibleDescription");
            this.labelTreeSizeValue.AccessibleName = resources.GetString("labelTreeSizeValue.AccessibleName");
            this.labelTreeSizeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelTreeSizeValue.Anchor")));
            this.labelTreeSizeValue.AutoSize = ((bool)(resources.GetObject("labelTreeSizeValue.AutoSize")));
            this.labelTreeSizeValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelTreeSizeValue.Dock")));
            this.labelTreeSizeValue.Enabled = ((bool)(resources.GetObject("labelTreeSizeValue.Enabled")));
            this.labelTreeSizeValue.Font = ((System.Drawing.Font)(resources.GetObject("labelTreeSizeValue.Font")));
            this.labelTreeSizeValue.Image = ((System.Drawing.Image)(resources.GetObject("labelTreeSizeValue.Image")));
            this.labelTreeSizeValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTreeSizeValue.ImageAlign")));
            this.labelTreeSizeValue.ImageIndex = ((int)(resources.GetObject("labelTreeSizeValue.ImageIndex")));
            this.labelTreeSizeValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelTreeSizeValue.ImeMode")));
            this.labelTreeSizeValue.Location = ((System.Drawing.Point)(resources.GetObject("labelTreeSizeValue.Location")));
            this.labelTreeSizeValue.Name = "labelTreeSizeValue";
            this.labelTreeSizeValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelTreeSizeValue.RightToLeft")));
            this.labelTreeSizeValue.Size = ((System.Drawing.Size)(resources.GetObject("labelTreeSizeValue.Size")));
            this.labelTreeSizeValue.TabIndex = ((int)(resources.GetObject("labelTreeSizeValue.TabIndex")));
            this.labelTreeSizeValue.Text = resources.GetString("labelTreeSizeValue.Text");
            this.labelTreeSizeValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTreeSizeValue.TextAlign")));
            this.labelTreeSizeValue.Visible = ((bool)(resources.GetObject("labelTreeSizeValue.Visible")));
            // 
            // labelTreeSize
            // 
            this.labelTreeSize.AccessibleDescription = resources.GetString("labelTreeSize.AccessibleDescription");
            this.labelTreeSize.AccessibleName = resources.GetString("labelTreeSize.AccessibleName");
            this.labelTreeSize.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelTreeSize.Anchor")));
            this.labelTreeSize.AutoSize = ((bool)(resources.GetObject("labelTreeSize.AutoSize")));
            this.labelTreeSize.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelTreeSize.Dock")));
            this.labelTreeSize.Enabled = ((bool)(resources.GetObject("labelTreeSize.Enabled")));
            this.labelTreeSize.Font = ((System.Drawing.Font)(resources.GetObject("labelTreeSize.Font")));
            this.labelTreeSize.Image = ((System.Drawing.Image)(resources.GetObject("labelTreeSize.Image")));
            this.labelTreeSize.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTreeSize.ImageAlign")));
            this.labelTreeSize.ImageIndex = ((int)(resources.GetObject("labelTreeSize.ImageIndex")));
            this.labelTreeSize.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelTreeSize.ImeMode")));
            this.labelTreeSize.Location = ((System.Drawing.Point)(resources.GetObject("labelTreeSize.Location")));
            this.labelTreeSize.Name = "labelTreeSize";
            this.labelTreeSize.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelTreeSize.RightToLeft")));
            this.labelTreeSize.Size = ((System.Drawing.Size)(resources.GetObject("labelTreeSize.Size")));
            this.labelTreeSize.TabIndex = ((int)(resources.GetObject("labelTreeSize.TabIndex")));
            this.labelTreeSize.Text = resources.GetString("labelTreeSize.Text");
            this.labelTreeSize.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTreeSize.TextAlign")));
            this.labelTreeSize.Visible = ((bool)(resources.GetObject("labelTreeSize.Visible")));
            // 
            // label4
            // 
            this.label4.AccessibleDescription = resources.GetString("label4.AccessibleDescription");
            this.label4.AccessibleName = resources.GetString("label4.AccessibleName");
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label4.Anchor")));
            this.label4.AutoSize = ((bool)(resources.GetObject("label4.AutoSize")));
            this.label4.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label4.Dock")));
            this.label4.Enabled = ((bool)(resources.GetObject("label4.Enabled")));
            this.label4.Font = ((System.Drawing.Font)(resources.GetObject("label4.Font")));
            this.label4.Image = ((System.Drawing.Image)(resources.GetObject("label4.Image")));
            this.label4.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label4.ImageAlign")));
            this.label4.ImageIndex = ((int)(resources.GetObject("label4.ImageIndex")));
            this.label4.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label4.ImeMode")));
            this.label4.Location = ((System.Drawing.Point)(resources.GetObject("label4.Location")));
            this.label4.Name = "label4";
            this.label4.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label4.RightToLeft")));
            this.label4.Size = ((System.Drawing.Size)(resources.GetObject("label4.Size")));
            this.label4.TabIndex = ((int)(resources.GetObject("label4.TabIndex")));
            this.label4.Text = resources.GetString("label4.Text");
            this.label4.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label4.TextAlign")));
            this.label4.Visible = ((bool)(resources.GetObject("label4.Visible")));
            // 
            // labelDiskSpaceValue
            // 
            this.labelDiskSpaceValue.AccessibleDescription = resources.GetString("labelDiskSpaceValue.AccessibleDescription");
            this.labelDiskSpaceValue.AccessibleName = resources.GetString("labelDiskSpaceValue.AccessibleName");
            this.labelDiskSpaceValue.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDiskSpaceValue.Anchor")));
            this.labelDiskSpaceValue.AutoSize = ((bool)(resources.GetObject("labelDiskSpaceValue.AutoSize")));
            this.labelDiskSpaceValue.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDiskSpaceValue.Dock")));
            this.labelDiskSpaceValue.Enabled = ((bool)(resources.GetObject("labelDiskSpaceValue.Enabled")));
            this.labelDiskSpaceValue.Font = ((System.Drawing.Font)(resources.GetObject("labelDiskSpaceValue.Font")));
            this.labelDiskSpaceValue.Image = ((System.Drawing.Image)(resources.GetObject("labelDiskSpaceValue.Image")));
            this.labelDiskSpaceValue.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDiskSpaceValue.ImageAlign")));
            this.labelDiskSpaceValue.ImageIndex = ((int)(resources.GetObject("labelDiskSpaceValue.ImageIndex")));
            this.labelDiskSpaceValue.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDiskSpaceValue.ImeMode")));
            this.labelDiskSpaceValue.Location = ((System.Drawing.Point)(resources.GetObject("labelDiskSpaceValue.Location")));
            this.labelDiskSpaceValue.Name = "labelDiskSpaceValue";
            this.labelDiskSpaceValue.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDiskSpaceValue.RightToLeft")));
            this.labelDiskSpaceValue.Size = ((System.Drawing.Size)(resources.GetObject("labelDiskSpaceValue.Size")));
            this.labelDiskSpaceValue.TabIndex = ((int)(resources.GetObject("labelDiskSpaceValue.TabIndex")));
            this.labelDiskSpaceValue.Text = resources.GetString("labelDiskSpaceValue.Text");
            this.labelDiskSpaceValue.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDiskSpaceValue.TextAlign")));
            this.labelDiskSpaceValue.Visible = ((bool)(resources.GetObject("labelDiskSpaceValue.Visible")));
            // 
            // checkBoxCloak
            // 
            this.checkBoxCloak.AccessibleDescription = resources.GetString("checkBoxCloak.AccessibleDescription");
            this.checkBoxCloak.AccessibleName = resources.GetString("checkBoxCloak.AccessibleName");
            this.checkBoxCloak.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxCloak.Anchor")));
            this.checkBoxCloak.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxCloak.Appearance")));
            this.checkBoxCloak.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxCloak.BackgroundImage")));
            this.checkBoxCloak.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCloak.CheckAlign")));
            this.checkBoxCloak.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxCloak.Dock")));
            this.checkBoxCloak.Enabled = ((bool)(resources.GetObject("checkBoxCloak.Enabled")));
            this.checkBoxCloak.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxCloak.FlatStyle")));
            this.checkBoxCloak.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxCloak.Font")));
            this.checkBoxCloak.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxCloak.Image")));
            this.checkBoxCloak.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCloak.ImageAlign")));
            this.checkBoxCloak.ImageIndex = ((int)(resources.GetObject("checkBoxCloak.ImageIndex")));
            this.checkBoxCloak.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxCloak.ImeMode")));
            this.checkBoxCloak.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxCloak.Location")));
            this.checkBoxCloak.Name = "checkBoxCloak";
            this.checkBoxCloak.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxCloak.RightToLeft")));
            this.checkBoxCloak.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxCloak.Size")));
            this.checkBoxCloak.TabIndex = ((int)(resources.GetObject("checkBoxCloak.TabIndex")));
            this.checkBoxCloak.Text = resources.GetString("checkBoxCloak.Text");
            this.checkBoxCloak.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCloak.TextAlign")));
            this.checkBoxCloak.Visible = ((bool)(resources.GetObject("checkBoxCloak.Visible")));
            this.checkBoxCloak.CheckedChanged += new System.EventHandler(this.checkBoxCloak_CheckedChanged);
            // 
            // labelFolderName
            // 
            this.labelFolderName.AccessibleDescription = resources.GetString("labelFolderName.AccessibleDescription");
            this.labelFolderName.AccessibleName = resources.GetString("labelFolderName.AccessibleName");
            this.labelFolderName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelFolderName.Anchor")));
            this.labelFolderName.AutoSize = ((bool)(resources.GetObject("labelFolderName.AutoSize")));
            this.labelFolderName.ContextMenu = this.contextMenuLabel;
            this.labelFolderName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelFolderName.Dock")));
            this.labelFolderName.Enabled = ((bool)(resources.GetObject("labelFolderName.Enabled")));
            this.labelFolderName.Font = ((System.Drawing.Font)(resources.GetObject("labelFolderName.Font")));
            this.labelFolderName.Image = ((System.Drawing.Image)(resources.GetObject("labelFolderName.Image")));
            this.labelFolderName.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFolderName.ImageAlign")));
            this.labelFolderName.ImageIndex = ((int)(resources.GetObject("labelFolderName.ImageIndex")));
            this.labelFolderName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelFolderName.ImeMode")));
            this.labelFolderName.Location = ((System.Drawing.Point)(resources.GetObject("labelFolderName.Location")));
            this.labelFolderName.Name = "labelFolderName";
            this.labelFolderName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelFolderName.RightToLeft")));
            this.labelFolderName.Size = ((System.Drawing.Size)(resources.GetObject("labelFolderName.Size")));
            this.labelFolderName.TabIndex = ((int)(resources.GetObject("labelFolderName.TabIndex")));
            this.labelFolderName.Text = resources.GetString("labelFolderName.Text");
            this.labelFolderName.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFolderName.TextAlign")));
            this.labelFolderName.Visible = ((bool)(resources.GetObject("labelFolderName.Visible")));
            // 
            // contextMenuLabel
            // 
            this.contextMenuLabel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.copyPath});
            this.contextMenuLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenuLabel.RightToLeft")));
            // 
            // copyPath
            // 
            this.copyPath.Enabled = ((bool)(resources.GetObject("copyPath.Enabled")));
            this.copyPath.Index = 0;
            this.copyPath.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("copyPath.Shortcut")));
            this.copyPath.ShowShortcut = ((bool)(resources.GetObject("copyPath.ShowShortcut")));
            this.copyPath.Text = resources.GetString("copyPath.Text");
            this.copyPath.Visible = ((bool)(resources.GetObject("copyPath.Visible")));
            this.copyPath.Click += new System.EventHandler(this.copyPath_Click);
            // 
            // labelName
            // 
            this.labelName.AccessibleDescription = resources.GetString("labelName.AccessibleDescription");
            this.labelName.AccessibleName = resources.GetString("labelName.AccessibleName");
            this.labelName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelName.Anchor")));
            this.labelName.AutoSize = ((bool)(resources.GetObject("labelName.AutoSize")));
            this.labelName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelName.Dock")));
            this.labelName.Enabled = ((bool)(resources.GetObject("labelName.Enabled")));
            this.labelName.Font = ((System.Drawing.Font)(resources.GetObject("labelName.Font")));
            this.labelName.Image = ((System.Drawing.Image)(resources.GetObject("labelName.Image")));
            this.labelName.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelName.ImageAlign")));
            this.labelName.ImageIndex = ((int)(resources.GetObject("labelName.ImageIndex")));
            this.labelName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelName.ImeMode")));
            this.labelName.Location = ((System.Drawing.Point)(resources.GetObject("labelName.Location")));
            this.labelName.Name = "labelName";
            this.labelName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelName.RightToLeft")));
            this.labelName.Size = ((System.Drawing.Size)(resources.GetObject("labelName.Size")));
            this.labelName.TabIndex = ((int)(resources.GetObject("labelName.TabIndex")));
            this.labelName.Text = resources.GetString("labelName.Text");
            this.labelName.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelName.TextAlign")));
            this.labelName.Visible = ((bool)(resources.GetObject("labelName.Visible")));
            // 
            // groupBoxLatest
            // 
            this.groupBoxLatest.AccessibleDescription = resources.GetString("groupBoxLatest.AccessibleDescription");
            this.groupBoxLatest.AccessibleName = resources.GetString("groupBoxLatest.AccessibleName");
            this.groupBoxLatest.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxLatest.Anchor")));
            this.groupBoxLatest.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxLatest.BackgroundImage")));
            this.groupBoxLatest.Controls.Add(this.labelVersionDate);
            this.groupBoxLatest.Controls.Add(this.labelVersionNumber);
            this.groupBoxLatest.Controls.Add(this.labelDate);
            this.groupBoxLatest.Controls.Add(this.labelVersion);
            this.groupBoxLatest.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxLatest.Dock")));
            this.groupBoxLatest.Enabled = ((bool)(resources.GetObject("groupBoxLatest.Enabled")));
            this.groupBoxLatest.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxLatest.Font")));
            this.groupBoxLatest.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxLatest.ImeMode")));
            this.groupBoxLatest.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxLatest.Location")));
            this.groupBoxLatest.Name = "groupBoxLatest";
            this.groupBoxLatest.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxLatest.RightToLeft")));
            this.groupBoxLatest.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxLatest.Size")));
            this.groupBoxLatest.TabIndex = ((int)(resources.GetObject("groupBoxLatest.TabIndex")));
            this.groupBoxLatest.TabStop = false;
            this.groupBoxLatest.Text = resources.GetString("groupBoxLatest.Text");
            this.groupBoxLatest.Visible = ((bool)(resources.GetObject("groupBoxLatest.Visible")));
            // 
            // labelVersionDate
            // 
            this.labelVersionDate.AccessibleDescription = resources.GetString("labelVersionDate.AccessibleDescription");
            this.labelVersionDate.AccessibleName = resources.GetString("labelVersionDate.AccessibleName");
            this.labelVersionDate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelVersionDate.Anchor")));
            this.labelVersionDate.AutoSize = ((bool)(resources.GetObject("labelVersionDate.AutoSize")));
            this.labelVersionDate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelVersionDate.Dock")));
            this.labelVersionDate.Enabled = ((bool)(resources.GetObject("labelVersionDate.Enabled")));
            this.labelVersionDate.Font = ((System.Drawing.Font)(resources.GetObject("labelVersionDate.Font")));
            this.labelVersionDate.Image = ((System.Drawing.Image)(resources.GetObject("labelVersionDate.Image")));
            this.labelVersionDate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersionDate.ImageAlign")));
            this.labelVersionDate.ImageIndex = ((int)(resources.GetObject("labelVersionDate.ImageIndex")));
            this.labelVersionDate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelVersionDate.ImeMode")));
            this.labelVersionDate.Location = ((System.Drawing.Point)(resources.GetObject("labelVersionDate.Location")));
            this.labelVersionDate.Name = "labelVersionDate";
            this.labelVersionDate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelVersionDate.RightToLeft")));
            this.labelVersionDate.Size = ((System.Drawing.Size)(resources.GetObject("labelVersionDate.Size")));
            this.labelVersionDate.TabIndex = ((int)(resources.GetObject("labelVersionDate.TabIndex")));
            this.labelVersionDate.Text = resources.GetString("labelVersionDate.Text");
            this.labelVersionDate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersionDate.TextAlign")));
            this.labelVersionDate.Visible = ((bool)(resources.GetObject("labelVersionDate.Visible")));
            // 
            // labelVersionNumber
            // 
            this.labelVersionNumber.AccessibleDescription = resources.GetString("labelVersionNumber.AccessibleDescription");
            this.labelVersionNumber.AccessibleName = resources.GetString("labelVersionNumber.AccessibleName");
            this.labelVersionNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelVersionNumber.Anchor")));
            this.labelVersionNumber.AutoSize = ((bool)(resources.GetObject("labelVersionNumber.AutoSize")));
            this.labelVersionNumber.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelVersionNumber.Dock")));
            this.labelVersionNumber.Enabled = ((bool)(resources.GetObject("labelVersionNumber.Enabled")));
            this.labelVersionNumber.Font = ((System.Drawing.Font)(resources.GetObject("labelVersionNumber.Font")));
            this.labelVersionNumber.Image = ((System.Drawing.Image)(resources.GetObject("labelVersionNumber.Image")));
            this.labelVersionNumber.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersionNumber.ImageAlign")));
            this.labelVersionNumber.ImageIndex = ((int)(resources.GetObject("labelVersionNumber.ImageIndex")));
            this.labelVersionNumber.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelVersionNumber.ImeMode")));
            this.labelVersionNumber.Location = ((System.Drawing.Point)(resources.GetObject("labelVersionNumber.Location")));
            this.labelVersionNumber.Name = "labelVersionNumber";
            this.labelVersionNumber.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelVersionNumber.RightToLeft")));
            this.labelVersionNumber.Size = ((System.Drawing.Size)(resources.GetObject("labelVersionNumber.Size")));
            this.labelVersionNumber.TabIndex = ((int)(resources.GetObject("labelVersionNumber.TabIndex")));
            this.labelVersionNumber.Text = resources.GetString("labelVersionNumber.Text");
            this.labelVersionNumber.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersionNumber.TextAlign")));
            this.labelVersionNumber.Visible = ((bool)(resources.GetObject("labelVersionNumber.Visible")));
            // 
            // labelDate
            // 
            this.labelDate.AccessibleDescription = resources.GetString("labelDate.AccessibleDescription");
            this.labelDate.AccessibleName = resources.GetString("labelDate.AccessibleName");
            this.labelDate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDate.Anchor")));
            this.labelDate.AutoSize = ((bool)(resources.GetObject("labelDate.AutoSize")));
            this.labelDate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDate.Dock")));
            this.labelDate.Enabled = ((bool)(resources.GetObject("labelDate.Enabled")));
            this.labelDate.Font = ((System.Drawing.Font)(resources.GetObject("labelDate.Font")));
            this.labelDate.Image = ((System.Drawing.Image)(resources.GetObject("labelDate.Image")));
            this.labelDate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDate.ImageAlign")));
            this.labelDate.ImageIndex = ((int)(resources.GetObject("labelDate.ImageIndex")));
            this.labelDate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDate.ImeMode")));
            this.labelDate.Location = ((System.Drawing.Point)(resources.GetObject("labelDate.Location")));
            this.labelDate.Name = "labelDate";
            this.labelDate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDate.RightToLeft")));
            this.labelDate.Size = ((System.Drawing.Size)(resources.GetObject("labelDate.Size")));
            this.labelDate.TabIndex = ((int)(resources.GetObject("labelDate.TabIndex")));
            this.labelDate.Text = resources.GetString("labelDate.Text");
            this.labelDate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDate.TextAlign")));
            this.labelDate.Visible = ((bool)(resources.GetObject("labelDate.Visible")));
            // 
            // labelVersion
            // 
            this.labelVersion.AccessibleDescription = resources.GetString("labelVersion.AccessibleDescription");
            this.labelVersion.AccessibleName = resources.GetString("labelVersion.AccessibleName");
            this.labelVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelVersion.Anchor")));
            this.labelVersion.AutoSize = ((bool)(resources.GetObject("labelVersion.AutoSize")));
            this.labelVersion.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelVersion.Dock")));
            this.labelVersion.Enabled = ((bool)(resources.GetObject("labelVersion.Enabled")));
            this.labelVersion.Font = ((System.Drawing.Font)(resources.GetObject("labelVersion.Font")));
            this.labelVersion.Image = ((System.Drawing.Image)(resources.GetObject("labelVersion.Image")));
            this.labelVersion.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersion.ImageAlign")));
            this.labelVersion.ImageIndex = ((int)(resources.GetObject("labelVersion.ImageIndex")));
            this.labelVersion.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelVersion.ImeMode")));
            this.labelVersion.Location = ((System.Drawing.Point)(resources.GetObject("labelVersion.Location")));
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelVersion.RightToLeft")));
            this.labelVersion.Size = ((System.Drawing.Size)(resources.GetObject("labelVersion.Size")));
            this.labelVersion.TabIndex = ((int)(resources.GetObject("labelVersion.TabIndex")));
            this.labelVersion.Text = resources.GetString("labelVersion.Text");
            this.labelVersion.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelVersion.TextAlign")));
            this.labelVersion.Visible = ((bool)(resources.GetObject("labelVersion.Visible")));
            // 
            // labelComment
            // 
            this.labelComment.AccessibleDescription = resources.GetString("labelComment.AccessibleDescription");
            this.labelComment.AccessibleName = resources.GetString("labelComment.AccessibleName");
            this.labelComment.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelComment.Anchor")));
            this.labelComment.AutoSize = ((bool)(resources.GetObject("labelComment.AutoSize")));
            this.labelComment.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelComment.Dock")));
            this.labelComment.Enabled = ((bool)(resources.GetObject("labelComment.Enabled")));
            this.labelComment.Font = ((System.Drawing.Font)(resources.GetObject("labelComment.Font")));
            this.labelComment.Image = ((System.Drawing.Image)(resources.GetObject("labelComment.Image")));
            this.labelComment.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelComment.ImageAlign")));
            this.labelComment.ImageIndex = ((int)(resources.GetObject("labelComment.ImageIndex")));
            this.labelComment.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelComment.ImeMode")));
            this.labelComment.Location = ((System.Drawing.Point)(resources.GetObject("labelComment.Location")));
            this.labelComment.Name = "labelComment";
            this.labelComment.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelComment.RightToLeft")));
            this.labelComment.Size = ((System.Drawing.Size)(resources.GetObject("labelComment.Size")));
            this.labelComment.TabIndex = ((int)(resources.GetObject("labelComment.TabIndex")));
            this.labelComment.Text = resources.GetString("labelComment.Text");
            this.labelComment.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelComment.TextAlign")));
            this.labelComment.Visible = ((bool)(resources.GetObject("labelComment.Visible")));
            // 
            // textBoxComment
            // 
            this.textBoxComment.AccessibleDescription = resources.GetString("textBoxComment.AccessibleDescription");
            this.textBoxComment.AccessibleName = resources.GetString("textBoxComment.AccessibleName");
            this.textBoxComment.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxComment.Anchor")));
            this.textBoxComment.AutoSize = ((bool)(resources.GetObject("textBoxComment.AutoSize")));
            this.textBoxComment.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("textBoxComment.BackgroundImage")));
            this.textBoxComment.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxComment.Dock")));
            this.textBoxComment.Enabled = ((bool)(resources.GetObject("textBoxComment.Enabled")));
            this.textBoxComment.Font = ((System.Drawing.Font)(resources.GetObject("textBoxComment.Font")));
            this.textBoxComment.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxComment.ImeMode")));
            this.textBoxComment.Location = ((System.Drawing.Point)(resources.GetObject("textBoxComment.Location")));
            this.textBoxComment.MaxLength = ((int)(resources.GetObject("textBoxComment.MaxLength")));
            this.textBoxComment.Multiline = ((bool)(resources.GetObject("textBoxComment.Multiline")));
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.PasswordChar = ((char)(resources.GetObject("textBoxComment.PasswordChar")));
            this.textBoxComment.ReadOnly = true;
            this.textBoxComment.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxComment.RightToLeft")));
            this.textBoxComment.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("textBoxComment.ScrollBars")));
            this.textBoxComment.Size = ((System.Drawing.Size)(resources.GetObject("textBoxComment.Size")));
            this.textBoxComment.TabIndex = ((int)(resources.GetObject("textBoxComment.TabIndex")));
            this.textBoxComment.Text = resources.GetString("textBoxComment.Text");
            this.textBoxComment.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxComment.TextAlign")));
            this.textBoxComment.Visible = ((bool)(resources.GetObject("textBoxComment.Visible")));
            this.textBoxComment.WordWrap = ((bool)(resources.GetObject("textBoxComment.WordWrap")));
            // 
            // tabPageDeletedItems
            // 
            this.tabPageDeletedItems.AccessibleDescription = resources.GetString("tabPageDeletedItems.AccessibleDescription");
            this.tabPageDeletedItems.AccessibleName = resources.GetString("tabPageDeletedItems.AccessibleName");
            this.tabPageDeletedItems.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageDeletedItems.Anchor")));
            this.tabPageDeletedItems.AutoScroll = ((bool)(resources.GetObject("tabPageDeletedItems.AutoScroll")));
            this.tabPageDeletedItems.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageDeletedItems.AutoScrollMargin")));
            this.tabPageDeletedItems.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageDeletedItems.AutoScrollMinSize")));
            this.tabPageDeletedItems.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageDeletedItems.BackgroundImage")));
            this.tabPageDeletedItems.Controls.Add(this.panel2);
            this.tabPageDeletedItems.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageDeletedItems.Dock")));
            this.tabPageDeletedItems.Enabled = ((bool)(resources.GetObject("tabPageDeletedItems.Enabled")));
            this.tabPageDeletedItems.Font = ((System.Drawing.Font)(resources.GetObject("tabPageDeletedItems.Font")));
            this.tabPageDeletedItems.ImageIndex = ((int)(resources.GetObject("tabPageDeletedItems.ImageIndex")));
            this.tabPageDeletedItems.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageDeletedItems.ImeMode")));
            this.tabPageDeletedItems.Location = ((System.Drawing.Point)(resources.GetObject("tabPageDeletedItems.Location")));
            this.tabPageDeletedItems.Name = "tabPageDeletedItems";
            this.tabPageDeletedItems.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageDeletedItems.RightToLeft")));
            this.tabPageDeletedItems.Size = ((System.Drawing.Size)(resources.GetObject("tabPageDeletedItems.Size")));
            this.tabPageDeletedItems.TabIndex = ((int)(resources.GetObject("tabPageDeletedItems.TabIndex")));
            this.tabPageDeletedItems.Text = resources.GetString("tabPageDeletedItems.Text");
            this.tabPageDeletedItems.ToolTipText = resources.GetString("tabPageDeletedItems.ToolTipText");
            this.tabPageDeletedItems.Visible = ((bool)(resources.GetObject("tabPageDeletedItems.Visible")));
            // 
            // panel2
            // 
            this.panel2.AccessibleDescription = resources.GetString("panel2.AccessibleDescription");
            this.panel2.AccessibleName = resources.GetString("panel2.AccessibleName");
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel2.Anchor")));
            this.panel2.AutoScroll = ((bool)(resources.GetObject("panel2.AutoScroll")));
            this.panel2.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel2.AutoScrollMargin")));
            this.panel2.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel2.AutoScrollMinSize")));
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.Controls.Add(this.labelNoDeleted);
            this.panel2.Controls.Add(this.listViewDeletedObjects);
            this.panel2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel2.Dock")));
            this.panel2.Enabled = ((bool)(resources.GetObject("panel2.Enabled")));
            this.panel2.Font = ((System.Drawing.Font)(resources.GetObject("panel2.Font")));
            this.panel2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel2.ImeMode")));
            this.panel2.Location = ((System.Drawing.Point)(resources.GetObject("panel2.Location")));
            this.panel2.Name = "panel2";
            this.panel2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel2.RightToLeft")));
            this.panel2.Size = ((System.Drawing.Size)(resources.GetObject("panel2.Size")));
            this.panel2.TabIndex = ((int)(resources.GetObject("panel2.TabIndex")));
            this.panel2.Text = resources.GetString("panel2.Text");
            this.panel2.Visible = ((bool)(resources.GetObject("panel2.Visible")));
            // 
            // labelNoDeleted
            // 
            this.labelNoDeleted.AccessibleDescription = resources.GetString("labelNoDeleted.AccessibleDescription");
            this.labelNoDeleted.AccessibleName = resources.GetString("labelNoDeleted.AccessibleName");
            this.labelNoDeleted.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelNoDeleted.Anchor")));
            this.labelNoDeleted.AutoSize = ((bool)(resources.GetObject("labelNoDeleted.AutoSize")));
            this.labelNoDeleted.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelNoDeleted.Dock")));
            this.labelNoDeleted.Enabled = ((bool)(resources.GetObject("labelNoDeleted.Enabled")));
            this.labelNoDeleted.Font = ((System.Drawing.Font)(resources.GetObject("labelNoDeleted.Font")));
            this.labelNoDeleted.Image = ((System.Drawing.Image)(resources.GetObject("labelNoDeleted.Image")));
            this.labelNoDeleted.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNoDeleted.ImageAlign")));
            this.labelNoDeleted.ImageIndex = ((int)(resources.GetObject("labelNoDeleted.ImageIndex")));
            this.labelNoDeleted.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelNoDeleted.ImeMode")));
            this.labelNoDeleted.Location = ((System.Drawing.Point)(resources.GetObject("labelNoDeleted.Location")));
            this.labelNoDeleted.Name = "labelNoDeleted";
            this.labelNoDeleted.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelNoDeleted.RightToLeft")));
            this.labelNoDeleted.Size = ((System.Drawing.Size)(resources.GetObject("labelNoDeleted.Size")));
            this.labelNoDeleted.TabIndex = ((int)(resources.GetObject("labelNoDeleted.TabIndex")));
            this.labelNoDeleted.Text = resources.GetString("labelNoDeleted.Text");
            this.labelNoDeleted.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNoDeleted.TextAlign")));
            this.labelNoDeleted.Visible = ((bool)(resources.GetObject("labelNoDeleted.Visible")));
            // 
            // listViewDeletedObjects
            // 
            this.listViewDeletedObjects.AccessibleDescription = resources.GetString("listViewDeletedObjects.AccessibleDescription");
            this.listViewDeletedObjects.AccessibleName = resources.GetString("listViewDeletedObjects.AccessibleName");
            this.listViewDeletedObjects.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("listViewDeletedObjects.Alignment")));
            this.listViewDeletedObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("listViewDeletedObjects.Anchor")));
            this.listViewDeletedObjects.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("listViewDeletedObjects.BackgroundImage")));
            this.listViewDeletedObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFile,
            this.columnHeaderDate});
            this.listViewDeletedObjects.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("listViewDeletedObjects.Dock")));
            this.listViewDeletedObjects.Enabled = ((bool)(resources.GetObject("listViewDeletedObjects.Enabled")));
            this.listViewDeletedObjects.Font = ((System.Drawing.Font)(resources.GetObject("listViewDeletedObjects.Font")));
            this.listViewDeletedObjects.FullRowSelect = true;
            this.listViewDeletedObjects.HideSelection = false;
            this.listViewDeletedObjects.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("listViewDeletedObjects.ImeMode")));
            this.listViewDeletedObjects.LabelWrap = ((bool)(resources.GetObject("listViewDeletedObjects.LabelWrap")));
            this.listViewDeletedObjects.Location = ((System.Drawing.Point)(resources.GetObject("listViewDeletedObjects.Location")));
            this.listViewDeletedObjects.Name = "listViewDeletedObjects";
            this.listViewDeletedObjects.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("listViewDeletedObjects.RightToLeft")));
            this.listViewDeletedObjects.Size = ((System.Drawing.Size)(resources.GetObject("listViewDeletedObjects.Size")));
            this.listViewDeletedObjects.TabIndex = ((int)(resources.GetObject("listViewDeletedObjects.TabIndex")));
            this.listViewDeletedObjects.Text = resources.GetString("listViewDeletedObjects.Text");
            this.listViewDeletedObjects.View = System.Windows.Forms.View.Details;
            this.listViewDeletedObjects.Visible = ((bool)(resources.GetObject("listViewDeletedObjects.Visible")));
            this.listViewDeletedObjects.SelectedIndexChanged += new System.EventHandler(this.listViewDeletedObjects_SelectedIndexChanged);
            // 
            // columnHeaderFile
            // 
            this.columnHeaderFile.Text = resources.GetString("columnHeaderFile.Text");
            this.columnHeaderFile.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeaderFile.TextAlign")));
            this.columnHeaderFile.Width = ((int)(resources.GetObject("columnHeaderFile.Width")));
            // 
            // columnHeaderDate
            // 
            this.columnHeaderDate.Text = resources.GetString("columnHeaderDate.Text");
            this.columnHeaderDate.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeaderDate.TextAlign")));
            this.columnHeaderDate.Width = ((int)(resources.GetObject("columnHeaderDate.Width")));
            // 
            // tabPageLinks
            // 
            this.tabPageLinks.AccessibleDescription = resources.GetString("tabPageLinks.AccessibleDescription");
            this.tabPageLinks.AccessibleName = resources.GetString("tabPageLinks.AccessibleName");
            this.tabPageLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageLinks.Anchor")));
            this.tabPageLinks.AutoScroll = ((bool)(resources.GetObject("tabPageLinks.AutoScroll")));
            this.tabPageLinks.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageLinks.AutoScrollMargin")));
            this.tabPageLinks.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageLinks.AutoScrollMinSize")));
            this.tabPageLinks.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageLinks.BackgroundImage")));
            this.tabPageLinks.Controls.Add(this.panel1);
            this.tabPageLinks.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageLinks.Dock")));
            this.tabPageLinks.Enabled = ((bool)(resources.GetObject("tabPageLinks.Enabled")));
            this.tabPageLinks.Font = ((System.Drawing.Font)(resources.GetObject("tabPageLinks.Font")));
            this.tabPageLinks.ImageIndex = ((int)(resources.GetObject("tabPageLinks.ImageIndex")));
            this.tabPageLinks.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageLinks.ImeMode")));
            this.tabPageLinks.Location = ((System.Drawing.Point)(resources.GetObject("tabPageLinks.Location")));
            this.tabPageLinks.Name = "tabPageLinks";
            this.tabPageLinks.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageLinks.RightToLeft")));
            this.tabPageLinks.Size = ((System.Drawing.Size)(resources.GetObject("tabPageLinks.Size")));
            this.tabPageLinks.TabIndex = ((int)(resources.GetObject("tabPageLinks.TabIndex")));
            this.tabPageLinks.Text = resources.GetString("tabPageLinks.Text");
            this.tabPageLinks.ToolTipText = resources.GetString("tabPageLinks.ToolTipText");
            this.tabPageLinks.Visible = ((bool)(resources.GetObject("tabPageLinks.Visible")));
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = resources.GetString("panel1.AccessibleDescription");
            this.panel1.AccessibleName = resources.GetString("panel1.AccessibleName");
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel1.Anchor")));
            this.panel1.AutoScroll = ((bool)(resources.GetObject("panel1.AutoScroll")));
            this.panel1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMargin")));
            this.panel1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMinSize")));
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.listBoxShareLinks);
            this.panel1.Controls.Add(this.labelShareLinks);
            this.panel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel1.Dock")));
            this.panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
            this.panel1.Font = ((System.Drawing.Font)(resources.GetObject("panel1.Font")));
            this.panel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel1.ImeMode")));
            this.panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
            this.panel1.Name = "panel1";
            this.panel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel1.RightToLeft")));
            this.panel1.Size = ((System.Drawing.Size)(resources.GetObject("panel1.Size")));
            this.panel1.TabIndex = ((int)(resources.GetObject("panel1.TabIndex")));
            this.panel1.Text = resources.GetString("panel1.Text");
            this.panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
            // 
            // listBoxShareLinks
            // 
            this.listBoxShareLinks.AccessibleDescription = resources.GetString("listBoxShareLinks.AccessibleDescription");
            this.listBoxShareLinks.AccessibleName = resources.GetString("listBoxShareLinks.AccessibleName");
            this.listBoxShareLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("listBoxShareLinks.Anchor")));
            this.listBoxShareLinks.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("listBoxShareLinks.BackgroundImage")));
            this.listBoxShareLinks.ColumnWidth = ((int)(resources.GetObject("listBoxShareLinks.ColumnWidth")));
            this.listBoxShareLinks.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("listBoxShareLinks.Dock")));
            this.listBoxShareLinks.Enabled = ((bool)(resources.GetObject("listBoxShareLinks.Enabled")));
            this.listBoxShareLinks.Font = ((System.Drawing.Font)(resources.GetObject("listBoxShareLinks.Font")));
            this.listBoxShareLinks.HorizontalExtent = ((int)(resources.GetObject("listBoxShareLinks.HorizontalExtent")));
            this.listBoxShareLinks.HorizontalScrollbar = ((bool)(resources.GetObject("listBoxShareLinks.HorizontalScrollbar")));
            this.listBoxShareLinks.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("listBoxShareLinks.ImeMode")));
            this.listBoxShareLinks.IntegralHeight = ((bool)(resources.GetObject("listBoxShareLinks.IntegralHeight")));
            this.listBoxShareLinks.Location = ((System.Drawing.Point)(resources.GetObject("listBoxShareLinks.Location")));
            this.listBoxShareLinks.Name = "listBoxShareLinks";
            this.listBoxShareLinks.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("listBoxShareLinks.RightToLeft")));
            this.listBoxShareLinks.ScrollAlwaysVisible = ((bool)(resources.GetObject("listBoxShareLinks.ScrollAlwaysVisible")));
            this.listBoxShareLinks.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBoxShareLinks.Size = ((System.Drawing.Size)(resources.GetObject("listBoxShareLinks.Size")));
            this.listBoxShareLinks.TabIndex = ((int)(resources.GetObject("listBoxShareLinks.TabIndex")));
            this.listBoxShareLinks.Visible = ((bool)(resources.GetObject("listBoxShareLinks.Visible")));
            // 
            // labelShareLinks
            // 
            this.labelShareLinks.AccessibleDescription = resources.GetString("labelShareLinks.AccessibleDescription");
            this.labelShareLinks.AccessibleName = resources.GetString("labelShareLinks.AccessibleName");
            this.labelShareLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelShareLinks.Anchor")));
            this.labelShareLinks.AutoSize = ((bool)(resources.GetObject("labelShareLinks.AutoSize")));
            this.labelShareLinks.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelShareLinks.Dock")));
            this.labelShareLinks.Enabled = ((bool)(resources.GetObject("labelShareLinks.Enabled")));
            this.labelShareLinks.Font = ((System.Drawing.Font)(resources.GetObject("labelShareLinks.Font")));
            this.labelShareLinks.Image = ((System.Drawing.Image)(resources.GetObject("labelShareLinks.Image")));
            this.labelShareLinks.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelShareLinks.ImageAlign")));
            this.labelShareLinks.ImageIndex = ((int)(resources.GetObject("labelShareLinks.ImageIndex")));
            this.labelShareLinks.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelShareLinks.ImeMode")));
            this.labelShareLinks.Location = ((System.Drawing.Point)(resources.GetObject("labelShareLinks.Location")));
            this.labelShareLinks.Name = "labelShareLinks";
            this.labelShareLinks.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelShareLinks.RightToLeft")));
            this.labelShareLinks.Size = ((System.Drawing.Size)(resources.GetObject("labelShareLinks.Size")));
            this.labelShareLinks.TabIndex = ((int)(resources.GetObject("labelShareLinks.TabIndex")));
            this.labelShareLinks.Text = resources.GetString("labelShareLinks.Text");
            this.labelShareLinks.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelShareLinks.TextAlign")));
            this.labelShareLinks.Visible = ((bool)(resources.GetObject("labelShareLinks.Visible")));
            // 
            // tabPageBackups
            // 
            this.tabPageBackups.AccessibleDescription = resources.GetString("tabPageBackups.AccessibleDescription");
            this.tabPageBackups.AccessibleName = resources.GetString("tabPageBackups.AccessibleName");
            this.tabPageBackups.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tabPageBackups.Anchor")));
            this.tabPageBackups.AutoScroll = ((bool)(resources.GetObject("tabPageBackups.AutoScroll")));
            this.tabPageBackups.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("tabPageBackups.AutoScrollMargin")));
            this.tabPageBackups.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("tabPageBackups.AutoScrollMinSize")));
            this.tabPageBackups.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabPageBackups.BackgroundImage")));
            this.tabPageBackups.Controls.Add(this.panelBackupList);
            this.tabPageBackups.Controls.Add(this.panelBackupTree);
            this.tabPageBackups.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tabPageBackups.Dock")));
            this.tabPageBackups.Enabled = ((bool)(resources.GetObject("tabPageBackups.Enabled")));
            this.tabPageBackups.Font = ((System.Drawing.Font)(resources.GetObject("tabPageBackups.Font")));
            this.tabPageBackups.ImageIndex = ((int)(resources.GetObject("tabPageBackups.ImageIndex")));
            this.tabPageBackups.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tabPageBackups.ImeMode")));
            this.tabPageBackups.Location = ((System.Drawing.Point)(resources.GetObject("tabPageBackups.Location")));
            this.tabPageBackups.Name = "tabPageBackups";
            this.tabPageBackups.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tabPageBackups.RightToLeft")));
            this.tabPageBackups.Size = ((System.Drawing.Size)(resources.GetObject("tabPageBackups.Size")));
            this.tabPageBackups.TabIndex = ((int)(resources.GetObject("tabPageBackups.TabIndex")));
            this.tabPageBackups.Text = resources.GetString("tabPageBackups.Text");
            this.tabPageBackups.ToolTipText = resources.GetString("tabPageBackups.ToolTipText");
            this.tabPageBackups.Visible = ((bool)(resources.GetObject("tabPageBackups.Visible")));
            // 
            // panelBackupList
            // 
            this.panelBackupList.AccessibleDescription = resources.GetString("panelBackupList.AccessibleDescription");
            this.panelBackupList.AccessibleName = resources.GetString("panelBackupList.AccessibleName");
            this.panelBackupList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelBackupList.Anchor")));
            this.panelBackupList.AutoScroll = ((bool)(resources.GetObject("panelBackupList.AutoScroll")));
            this.panelBackupList.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelBackupList.AutoScrollMargin")));
            this.panelBackupList.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelBackupList.AutoScrollMinSize")));
            this.panelBackupList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelBackupList.BackgroundImage")));
            this.panelBackupList.Controls.Add(this.buttonRestore);
            this.panelBackupList.Controls.Add(this.buttonDelete);
            this.panelBackupList.Controls.Add(this.buttonClear);
            this.panelBackupList.Controls.Add(this.sortedListViewBackups);
            this.panelBackupList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelBackupList.Dock")));
            this.panelBackupList.Enabled = ((bool)(resources.GetObject("panelBackupList.Enabled")));
            this.panelBackupList.Font = ((System.Drawing.Font)(resources.GetObject("panelBackupList.Font")));
            this.panelBackupList.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelBackupList.ImeMode")));
            this.panelBackupList.Location = ((System.Drawing.Point)(resources.GetObject("panelBackupList.Location")));
            this.panelBackupList.Name = "panelBackupList";
            this.panelBackupList.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelBackupList.RightToLeft")));
            this.panelBackupList.Size = ((System.Drawing.Size)(resources.GetObject("panelBackupList.Size")));
            this.panelBackupList.TabIndex = ((int)(resources.GetObject("panelBackupList.TabIndex")));
            this.panelBackupList.Text = resources.GetString("panelBackupList.Text");
            this.panelBackupList.Visible = ((bool)(resources.GetObject("panelBackupList.Visible")));
            // 
            // buttonRestore
            // 
            this.buttonRestore.AccessibleDescription = resources.GetString("buttonRestore.AccessibleDescription");
            this.buttonRestore.AccessibleName = resources.GetString("buttonRestore.AccessibleName");
            this.buttonRestore.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonRestore.Anchor")));
            this.buttonRestore.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonRestore.BackgroundImage")));
            this.buttonRestore.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonRestore.Dock")));
            this.buttonRestore.Enabled = ((bool)(resources.GetObject("buttonRestore.Enabled")));
            this.buttonRestore.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonRestore.FlatStyle")));
            this.buttonRestore.Font = ((System.Drawing.Font)(resources.GetObject("buttonRestore.Font")));
            this.buttonRestore.Image = ((System.Drawing.Image)(resources.GetObject("buttonRestore.Image")));
            this.buttonRestore.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRestore.ImageAlign")));
            this.buttonRestore.ImageIndex = ((int)(resources.GetObject("buttonRestore.ImageIndex")));
            this.buttonRestore.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonRestore.ImeMode")));
            this.buttonRestore.Location = ((System.Drawing.Point)(resources.GetObject("buttonRestore.Location")));
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonRestore.RightToLeft")));
            this.buttonRestore.Size = ((System.Drawing.Size)(resources.GetObject("buttonRestore.Size")));
            this.buttonRestore.TabIndex = ((int)(resources.GetObject("buttonRestore.TabIndex")));
            this.buttonRestore.Text = resources.GetString("buttonRestore.Text");
            this.buttonRestore.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonRestore.TextAlign")));
            this.buttonRestore.Visible = ((bool)(resources.GetObject("buttonRestore.Visible")));
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.AccessibleDescription = resources.GetString("buttonDelete.AccessibleDescription");
            this.buttonDelete.AccessibleName = resources.GetString("buttonDelete.AccessibleName");
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonDelete.Anchor")));
            this.buttonDelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonDelete.BackgroundImage")));
            this.buttonDelete.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonDelete.Dock")));
            this.buttonDelete.Enabled = ((bool)(resources.GetObject("buttonDelete.Enabled")));
            this.buttonDelete.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonDelete.FlatStyle")));
            this.buttonDelete.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Font")));
            this.buttonDelete.Image = ((System.Drawing.Image)(resources.GetObject("buttonDelete.Image")));
            this.buttonDelete.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonDelete.ImageAlign")));
            this.buttonDelete.ImageIndex = ((int)(resources.GetObject("buttonDelete.ImageIndex")));
            this.buttonDelete.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonDelete.ImeMode")));
            this.buttonDelete.Location = ((System.Drawing.Point)(resources.GetObject("buttonDelete.Location")));
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonDelete.RightToLeft")));
            this.buttonDelete.Size = ((System.Drawing.Size)(resources.GetObject("buttonDelete.Size")));
            this.buttonDelete.TabIndex = ((int)(resources.GetObject("buttonDelete.TabIndex")));
            this.buttonDelete.Text = resources.GetString("buttonDelete.Text");
            this.buttonDelete.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonDelete.TextAlign")));
            this.buttonDelete.Visible = ((bool)(resources.GetObject("buttonDelete.Visible")));
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.AccessibleDescription = resources.GetString("buttonClear.AccessibleDescription");
            this.buttonClear.AccessibleName = resources.GetString("buttonClear.AccessibleName");
            this.buttonClear.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonClear.Anchor")));
            this.buttonClear.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonClear.BackgroundImage")));
            this.buttonClear.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonClear.Dock")));
            this.buttonClear.Enabled = ((bool)(resources.GetObject("buttonClear.Enabled")));
            this.buttonClear.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonClear.FlatStyle")));
            this.buttonClear.Font = ((System.Drawing.Font)(resources.GetObject("buttonClear.Font")));
            this.buttonClear.Image = ((System.Drawing.Image)(resources.GetObject("buttonClear.Image")));
            this.buttonClear.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClear.ImageAlign")));
            this.buttonClear.ImageIndex = ((int)(resources.GetObject("buttonClear.ImageIndex")));
            this.buttonClear.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonClear.ImeMode")));
            this.buttonClear.Location = ((System.Drawing.Point)(resources.GetObject("buttonClear.Location")));
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonClear.RightToLeft")));
            this.buttonClear.Size = ((System.Drawing.Size)(resources.GetObject("buttonClear.Size")));
            this.buttonClear.TabIndex = ((int)(resources.GetObject("buttonClear.TabIndex")));
            this.buttonClear.Text = resources.GetString("buttonClear.Text");
            this.buttonClear.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClear.TextAlign")));
            this.buttonClear.Visible = ((bool)(resources.GetObject("buttonClear.Visible")));
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // sortedListViewBackups
            // 
            this.sortedListViewBackups.AccessibleDescription = resources.GetString("sortedListViewBackups.AccessibleDescription");
            this.sortedListViewBackups.AccessibleName = resources.GetString("sortedListViewBackups.AccessibleName");
            this.sortedListViewBackups.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("sortedListViewBackups.Alignment")));
            this.sortedListViewBackups.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("sortedListViewBackups.Anchor")));
            this.sortedListViewBackups.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("sortedListViewBackups.BackgroundImage")));
            this.sortedListViewBackups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderRelativePath,
            this.columnHeaderCreationDate,
            this.columnHeaderVersion});
            this.sortedListViewBackups.ContextMenu = this.contextMenuBackup;
            this.sortedListViewBackups.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("sortedListViewBackups.Dock")));
            this.sortedListViewBackups.DrawArrows = true;
            this.sortedListViewBackups.Enabled = ((bool)(resources.GetObject("sortedListViewBackups.Enabled")));
            this.sortedListViewBackups.Font = ((System.Drawing.Font)(resources.GetObject("sortedListViewBackups.Font")));
            this.sortedListViewBackups.FullRowSelect = true;
            this.sortedListViewBackups.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("sortedListViewBackups.ImeMode")));
            this.sortedListViewBackups.LabelWrap = ((bool)(resources.GetObject("sortedListViewBackups.LabelWrap")));
            this.sortedListViewBackups.Location = ((System.Drawing.Point)(resources.GetObject("sortedListViewBackups.Location")));
            this.sortedListViewBackups.Name = "sortedListViewBackups";
            this.sortedListViewBackups.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("sortedListViewBackups.RightToLeft")));
            this.sortedListViewBackups.Size = ((System.Drawing.Size)(resources.GetObject("sortedListViewBackups.Size")));
            this.sortedListViewBackups.SortColumn = 0;
            this.sortedListViewBackups.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.sortedListViewBackups.TabIndex = ((int)(resources.GetObject("sortedListViewBackups.TabIndex")));
            this.sortedListViewBackups.Text = resources.GetString("sortedListViewBackups.Text");
            this.sortedListViewBackups.View = System.Windows.Forms.View.Details;
            this.sortedListViewBackups.Visible = ((bool)(resources.GetObject("sortedListViewBackups.Visible")));
            this.sortedListViewBackups.KeyUp += new System.Windows.Forms.KeyEventHandler(this.sortedListViewBackups_KeyUp);
            // 
            // columnHeaderRelativePath
            // 
            this.columnHeaderRelativePath.Text = resources.GetString("columnHeaderRelativePath.Text");
            this.columnHeaderRelativePath.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeaderRelativePath.TextAlign")));
            this.columnHeaderRelativePath.Width = ((int)(resources.GetObject("columnHeaderRelativePath.Width")));
            // 
            // columnHeaderCreationDate
            // 
            this.columnHeaderCreationDate.Text = resources.GetString("columnHeaderCreationDate.Text");
            this.columnHeaderCreationDate.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeaderCreationDate.TextAlign")));
            this.columnHeaderCreationDate.Width = ((int)(resources.GetObject("columnHeaderCreationDate.Width")));
            // 
            // columnHeaderVersion
            // 
            this.columnHeaderVersion.Text = resources.GetString("columnHeaderVersion.Text");
            this.columnHeaderVersion.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("columnHeaderVersion.TextAlign")));
            this.columnHeaderVersion.Width = ((int)(resources.GetObject("columnHeaderVersion.Width")));
            // 
            // contextMenuBackup
            // 
            this.contextMenuBackup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAddAll,
            this.menuItemAdd,
            this.menuItemClear,
            this.menuItemDiff,
            this.menuItemView,
            this.menuItemRestore,
            this.menuItemDelete,
            this.menuItemSelectAll});
            this.contextMenuBackup.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("contextMenuBackup.RightToLeft")));
            this.contextMenuBackup.Popup += new System.EventHandler(this.contextMenuBackup_Popup);
            // 
            // menuItemAddAll
            // 
            this.menuItemAddAll.Enabled = ((bool)(resources.GetObject("menuItemAddAll.Enabled")));
            this.menuItemAddAll.Index = 0;
            this.menuItemAddAll.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemAddAll.Shortcut")));
            this.menuItemAddAll.ShowShortcut = ((bool)(resources.GetObject("menuItemAddAll.ShowShortcut")));
            this.menuItemAddAll.Text = resources.GetString("menuItemAddAll.Text");
            this.menuItemAddAll.Visible = ((bool)(resources.GetObject("menuItemAddAll.Visible")));
            this.menuItemAddAll.Click += new System.EventHandler(this.menuItemAddAll_Click);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Enabled = ((bool)(resources.GetObject("menuItemAdd.Enabled")));
            this.menuItemAdd.Index = 1;
            this.menuItemAdd.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemAdd.Shortcut")));
            this.menuItemAdd.ShowShortcut = ((bool)(resources.GetObject("menuItemAdd.ShowShortcut")));
            this.menuItemAdd.Text = resources.GetString("menuItemAdd.Text");
            this.menuItemAdd.Visible = ((bool)(resources.GetObject("menuItemAdd.Visible")));
            this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);
            // 
            // menuItemClear
            // 
            this.menuItemClear.Enabled = ((bool)(resources.GetObject("menuItemClear.Enabled")));
            this.menuItemClear.Index = 2;
            this.menuItemClear.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemClear.Shortcut")));
            this.menuItemClear.ShowShortcut = ((bool)(resources.GetObject("menuItemClear.ShowShortcut")));
            this.menuItemClear.Text = resources.GetString("menuItemClear.Text");
            this.menuItemClear.Visible = ((bool)(resources.GetObject("menuItemClear.Visible")));
            this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
            // 
            // menuItemDiff
            // 
            this.menuItemDiff.Enabled = ((bool)(resources.GetObject("menuItemDiff.Enabled")));
            this.menuItemDiff.Index = 3;
            this.menuItemDiff.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemDiff.Shortcut")));
            this.menuItemDiff.ShowShortcut = ((bool)(resources.GetObject("menuItemDiff.ShowShortcut")));
            this.menuItemDiff.Text = resources.GetString("menuItemDiff.Text");
            this.menuItemDiff.Visible = ((bool)(resources.GetObject("menuItemDiff.Visible")));
            this.menuItemDiff.Click += new System.EventHandler(this.menuItemDiff_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.Enabled = ((bool)(resources.GetObject("menuItemView.Enabled")));
            this.menuItemView.Index = 4;
            this.menuItemView.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemView.Shortcut")));
            this.menuItemView.ShowShortcut = ((bool)(resources.GetObject("menuItemView.ShowShortcut")));
            this.menuItemView.Text = resources.GetString("menuItemView.Text");
            this.menuItemView.Visible = ((bool)(resources.GetObject("menuItemView.Visible")));
            this.menuItemView.Click += new System.EventHandler(this.menuItemView_Click);
            // 
            // menuItemRestore
            // 
            this.menuItemRestore.Enabled = ((bool)(resources.GetObject("menuItemRestore.Enabled")));
            this.menuItemRestore.Index = 5;
            this.menuItemRestore.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemRestore.Shortcut")));
            this.menuItemRestore.ShowShortcut = ((bool)(resources.GetObject("menuItemRestore.ShowShortcut")));
            this.menuItemRestore.Text = resources.GetString("menuItemRestore.Text");
            this.menuItemRestore.Visible = ((bool)(resources.GetObject("menuItemRestore.Visible")));
            this.menuItemRestore.Click += new System.EventHandler(this.menuItemRestore_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Enabled = ((bool)(resources.GetObject("menuItemDelete.Enabled")));
            this.menuItemDelete.Index = 6;
            this.menuItemDelete.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemDelete.Shortcut")));
            this.menuItemDelete.ShowShortcut = ((bool)(resources.GetObject("menuItemDelete.ShowShortcut")));
            this.menuItemDelete.Text = resources.GetString("menuItemDelete.Text");
            this.menuItemDelete.Visible = ((bool)(resources.GetObject("menuItemDelete.Visible")));
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Enabled = ((bool)(resources.GetObject("menuItemSelectAll.Enabled")));
            this.menuItemSelectAll.Index = 7;
            this.menuItemSelectAll.Shortcut = ((System.Windows.Forms.Shortcut)(resources.GetObject("menuItemSelectAll.Shortcut")));
            this.menuItemSelectAll.ShowShortcut = ((bool)(resources.GetObject("menuItemSelectAll.ShowShortcut")));
            this.menuItemSelectAll.Text = resources.GetString("menuItemSelectAll.Text");
            this.menuItemSelectAll.Visible = ((bool)(resources.GetObject("menuItemSelectAll.Visible")));
            this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
            // 
            // panelBackupTree
            // 
            this.panelBackupTree.AccessibleDescription = resources.GetString("panelBackupTree.AccessibleDescription");
            this.panelBackupTree.AccessibleName = resources.GetString("panelBackupTree.AccessibleName");
            this.panelBackupTree.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panelBackupTree.Anchor")));
            this.panelBackupTree.AutoScroll = ((bool)(resources.GetObject("panelBackupTree.AutoScroll")));
            this.panelBackupTree.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panelBackupTree.AutoScrollMargin")));
            this.panelBackupTree.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panelBackupTree.AutoScrollMinSize")));
            this.panelBackupTree.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelBackupTree.BackgroundImage")));
            this.panelBackupTree.Controls.Add(this.buttonAdd);
            this.panelBackupTree.Controls.Add(this.treeViewBackups);
            this.panelBackupTree.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panelBackupTree.Dock")));
            this.panelBackupTree.Enabled = ((bool)(resources.GetObject("panelBackupTree.Enabled")));
            this.panelBackupTree.Font = ((System.Drawing.Font)(resources.GetObject("panelBackupTree.Font")));
            this.panelBackupTree.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panelBackupTree.ImeMode")));
            this.panelBackupTree.Location = ((System.Drawing.Point)(resources.GetObject("panelBackupTree.Location")));
            this.panelBackupTree.Name = "panelBackupTree";
            this.panelBackupTree.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panelBackupTree.RightToLeft")));
            this.panelBackupTree.Size = ((System.Drawing.Size)(resources.GetObject("panelBackupTree.Size")));
            this.panelBackupTree.TabIndex = ((int)(resources.GetObject("panelBackupTree.TabIndex")));
            this.panelBackupTree.Text = resources.GetString("panelBackupTree.Text");
            this.panelBackupTree.Visible = ((bool)(resources.GetObject("panelBackupTree.Visible")));
            // 
            // buttonAdd
            // 
            this.buttonAdd.AccessibleDescription = resources.GetString("buttonAdd.AccessibleDescription");
            this.buttonAdd.AccessibleName = resources.GetString("buttonAdd.AccessibleName");
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonAdd.Anchor")));
            this.buttonAdd.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonAdd.BackgroundImage")));
            this.buttonAdd.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonAdd.Dock")));
            this.buttonAdd.Enabled = ((bool)(resources.GetObject("buttonAdd.Enabled")));
            this.buttonAdd.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonAdd.FlatStyle")));
            this.buttonAdd.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdd.Font")));
            this.buttonAdd.Image = ((System.Drawing.Image)(resources.GetObject("buttonAdd.Image")));
            this.buttonAdd.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonAdd.ImageAlign")));
            this.buttonAdd.ImageIndex = ((int)(resources.GetObject("buttonAdd.ImageIndex")));
            this.buttonAdd.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonAdd.ImeMode")));
            this.buttonAdd.Location = ((System.Drawing.Point)(resources.GetObject("buttonAdd.Location")));
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonAdd.RightToLeft")));
            this.buttonAdd.Size = ((System.Drawing.Size)(resources.GetObject("buttonAdd.Size")));
            this.buttonAdd.TabIndex = ((int)(resources.GetObject("buttonAdd.TabIndex")));
            this.buttonAdd.Text = resources.GetString("buttonAdd.Text");
            this.buttonAdd.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonAdd.TextAlign")));
            this.buttonAdd.Visible = ((bool)(resources.GetObject("buttonAdd.Visible")));
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // treeViewBackups
            // 
            this.treeViewBackups.AccessibleDescription = resources.GetString("treeViewBackups.AccessibleDescription");
            this.treeViewBackups.AccessibleName = resources.GetString("treeViewBackups.AccessibleName");
            this.treeViewBackups.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("treeViewBackups.Anchor")));
            this.treeViewBackups.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("treeViewBackups.BackgroundImage")));
            this.treeViewBackups.ContextMenu = this.contextMenuBackup;
            this.treeViewBackups.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("treeViewBackups.Dock")));
            this.treeViewBackups.Enabled = ((bool)(resources.GetObject("treeViewBackups.Enabled")));
            this.treeViewBackups.Font = ((System.Drawing.Font)(resources.GetObject("treeViewBackups.Font")));
            this.treeViewBackups.ImageIndex = ((int)(resources.GetObject("treeViewBackups.ImageIndex")));
            this.treeViewBackups.ImageList = this.imageList1;
            this.treeViewBackups.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("treeViewBackups.ImeMode")));
            this.treeViewBackups.Indent = ((int)(resources.GetObject("treeViewBackups.Indent")));
            this.treeViewBackups.Location = ((System.Drawing.Point)(resources.GetObject("treeViewBackups.Location")));
            this.treeViewBackups.Name = "treeViewBackups";
            this.treeViewBackups.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("treeViewBackups.RightToLeft")));
            this.treeViewBackups.SelectedImageIndex = ((int)(resources.GetObject("treeViewBackups.SelectedImageIndex")));
            this.treeViewBackups.Size = ((System.Drawing.Size)(resources.GetObject("treeViewBackups.Size")));
            this.treeViewBackups.Sorted = true;
            this.treeViewBackups.TabIndex = ((int)(resources.GetObject("treeViewBackups.TabIndex")));
            this.treeViewBackups.Text = resources.GetString("treeViewBackups.Text");
            this.treeViewBackups.Visible = ((bool)(resources.GetObject("treeViewBackups.Visible")));
            this.treeViewBackups.DoubleClick += new System.EventHandler(this.treeViewBackups_DoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // buttonUndelete
            // 
            this.buttonUndelete.AccessibleDescription = resources.GetString("buttonUndelete.AccessibleDescription");
            this.buttonUndelete.AccessibleName = resources.GetString("buttonUndelete.AccessibleName");
            this.buttonUndelete.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonUndelete.Anchor")));
            this.buttonUndelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonUndelete.BackgroundImage")));
            this.buttonUndelete.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonUndelete.Dock")));
            this.buttonUndelete.Enabled = ((bool)(resources.GetObject("buttonUndelete.Enabled")));
            this.buttonUndelete.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonUndelete.FlatStyle")));
            this.buttonUndelete.Font = ((System.Drawing.Font)(resources.GetObject("buttonUndelete.Font")));
            this.buttonUndelete.Image = ((System.Drawing.Image)(resources.GetObject("buttonUndelete.Image")));
            this.buttonUndelete.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonUndelete.ImageAlign")));
            this.buttonUndelete.ImageIndex = ((int)(resources.GetObject("buttonUndelete.ImageIndex")));
            this.buttonUndelete.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonUndelete.ImeMode")));
            this.buttonUndelete.Location = ((System.Drawing.Point)(resources.GetObject("buttonUndelete.Location")));
            this.buttonUndelete.Name = "buttonUndelete";
            this.buttonUndelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonUndelete.RightToLeft")));
            this.buttonUndelete.Size = ((System.Drawing.Size)(resources.GetObject("buttonUndelete.Size")));
            this.buttonUndelete.TabIndex = ((int)(resources.GetObject("buttonUndelete.TabIndex")));
            this.buttonUndelete.Text = resources.GetString("buttonUndelete.Text");
            this.buttonUndelete.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonUndelete.TextAlign")));
            this.buttonUndelete.Visible = ((bool)(resources.GetObject("buttonUndelete.Visible")));
            this.buttonUndelete.Click += new System.EventHandler(this.buttonUndelete_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.AccessibleDescription = resources.GetString("buttonHelp.AccessibleDescription");
            this.buttonHelp.AccessibleName = resources.GetString("buttonHelp.AccessibleName");
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonHelp.Anchor")));
            this.buttonHelp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonHelp.BackgroundImage")));
            this.buttonHelp.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonHelp.Dock")));
            this.buttonHelp.Enabled = ((bool)(resources.GetObject("buttonHelp.Enabled")));
            this.buttonHelp.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonHelp.FlatStyle")));
            this.buttonHelp.Font = ((System.Drawing.Font)(resources.GetObject("buttonHelp.Font")));
            this.buttonHelp.Image = ((System.Drawing.Image)(resources.GetObject("buttonHelp.Image")));
            this.buttonHelp.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHelp.ImageAlign")));
            this.buttonHelp.ImageIndex = ((int)(resources.GetObject("buttonHelp.ImageIndex")));
            this.buttonHelp.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonHelp.ImeMode")));
            this.buttonHelp.Location = ((System.Drawing.Point)(resources.GetObject("buttonHelp.Location")));
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonHelp.RightToLeft")));
            this.buttonHelp.Size = ((System.Drawing.Size)(resources.GetObject("buttonHelp.Size")));
            this.buttonHelp.TabIndex = ((int)(resources.GetObject("buttonHelp.TabIndex")));
            this.buttonHelp.Text = resources.GetString("buttonHelp.Text");
            this.buttonHelp.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonHelp.TextAlign")));
            this.buttonHelp.Visible = ((bool)(resources.GetObject("buttonHelp.Visible")));
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.AccessibleDescription = resources.GetString("buttonClose.AccessibleDescription");
            this.buttonClose.AccessibleName = resources.GetString("buttonClose.AccessibleName");
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonClose.Anchor")));
            this.buttonClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.BackgroundImage")));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonClose.Dock")));
            this.buttonClose.Enabled = ((bool)(resources.GetObject("buttonClose.Enabled")));
            this.buttonClose.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("buttonClose.FlatStyle")));
            this.buttonClose.Font = ((System.Drawing.Font)(resources.GetObject("buttonClose.Font")));
            this.buttonClose.Image = ((System.Drawing.Image)(resources.GetObject("buttonClose.Image")));
            this.buttonClose.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClose.ImageAlign")));
            this.buttonClose.ImageIndex = ((int)(resources.GetObject("buttonClose.ImageIndex")));
            this.buttonClose.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonClose.ImeMode")));
            this.buttonClose.Location = ((System.Drawing.Point)(resources.GetObject("buttonClose.Location")));
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonClose.RightToLeft")));
            this.buttonClose.Size = ((System.Drawing.Size)(resources.GetObject("buttonClose.Size")));
            this.buttonClose.TabIndex = ((int)(resources.GetObject("buttonClose.TabIndex")));
            this.buttonClose.Text = resources.GetString("buttonClose.Text");
            this.buttonClose.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("buttonClose.TextAlign")));
            this.buttonClose.Visible = ((bool)(resources.GetObject("buttonClose.Visible")));
            // 
            // FormFolderProperties
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.buttonClose;
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.tabControlProperties);
            this.Controls.Add(this.buttonUndelete);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "FormFolderProperties";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.Load += new System.EventHandler(this.FormFolderProperties_Load);
            this.tabControlProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBoxLatest.ResumeLayout(false);
            this.tabPageDeletedItems.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabPageLinks.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPageBackups.ResumeLayout(false);
            this.panelBackupList.ResumeLayout(false);
            this.panelBackupTree.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion Windows Form Designer generated code

		#region Events
		private void tabControlProperties_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 1 is the deleted-items tab, the only tab where Undelete is offered. The chosen
			// tab is stored on _gci so the next dialog opens on it.
			buttonUndelete.Visible = (tabControlProperties.SelectedIndex == 1);
			_gci.FolderPropertiesTab = tabControlProperties.SelectedIndex;
		}

		private void FormFolderProperties_Load(object sender, System.EventArgs e)
		{
			// This raises SelectedIndexChanged, which also sets the Undelete button's visibility
			// for the restored tab.
			this.tabControlProperties.SelectedIndex = _gci.FolderPropertiesTab;

			// Button captions are replaced with shared dialog strings after the designer has set
			// them from this form's resources.
			buttonClose.Text = Resources.DialogStrings.GetString("buttonClose");
			buttonHelp.Text = Resources.DialogStrings.GetString("buttonHelp");

			// Runs last, after the tab index is restored and the captions are set.
			LoadProperties();
		}

		/// <summary>
		/// Fills every tab from _vFolder and _vProperties. The order matters: the counters are
		/// reset, ListDeletedObjects counts the deletions, the labels then read those counts, and
		/// LoadBackupTab rebuilds the tree last.
		/// </summary>
		private void LoadProperties()
		{
			// Without both the folder and its properties, nothing is filled in and the dialog
			// stays blank.
			if (_vFolder == null || _vProperties == null)
			{
				MessageBox.Show(this, "Unable to display folder properties", Resources.DialogStrings.GetString("MessgeBox_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The counters are reset because ListDeletedObjects increments them, and
			// LoadProperties runs again after every undelete.
			_deletedFiles = 0;
            _deletedFolders = 0;
			// Starts as the full path. For a labeled folder the origin text is appended before it
			// is shown, and copyPath_Click copies that full text.
			string folderName = _vFolder.FullPath;

			this.Text = String.Format(Resources.DialogStrings.GetString("FormFolderProperties_title"), _vFolder.Name);

			// Must run before the labelNumFiles and labelNumSubprojects assignments below, which
			// read the counts it builds up.
			ListDeletedObjects();

			// Setting Checked raises CheckedChanged. That handler only calls CloakOrUnCloak while
			// the box is enabled.
			if (_gci.ClientInstance.TreeCache.IsFolderCloaked(_vFolder.FullPath, _vFolder.ID))
			{
				checkBoxCloak.Checked = true;
			}

			if (_vFolder.Labeled)
			{
				// The box is disabled before it is unchecked, so the CheckedChanged handler does
				// not uncloak a labeled folder.
				checkBoxCloak.Enabled = false;
				checkBoxCloak.Checked = false;
				folderName += String.Format(Resources.DialogStrings.GetString("stringVirtualFolderOrigin"), _vProperties.LabeledOrigin);
			}
			else
			{
				checkBoxCloak.Enabled = true;
			}

			labelFolderName.Text = folderName;
			// With 3 deleted files this reads "(+ 3 deleted)". With none the label is emptied, so
			// text from an earlier load does not stay.
			labelNumFiles.Text = (_deletedFiles > 0) ? String.Format("(+ {0} deleted)",  _deletedFiles.ToString()) : "";
			// FileCount comes from the server properties and is shown apart from the deleted
			// count.
			labelFiles.Text = String.Format("{0}  Files", _vProperties.FileCount.ToString());
			labelSubprojects.Text = String.Format("{0}  Subfolders", _vProperties.FolderCount.ToString());
            labelNumSubprojects.Text = (_deletedFolders > 0) ? String.Format("(+ {0} deleted)", _deletedFolders.ToString()) : "";
			labelVersionNumber.Text = _vProperties.LatestVersion.ToString();
			labelVersionDate.Text = _vProperties.ModDate.ToString();
			labelTreeSizeValue.Text = Misc.GetPrettyFileSize(_vProperties.Size);
			// The value shown is twice the tree size. For example, 10 MB shows as 20 MB.
			labelDiskSpaceValue.Text = Misc.GetPrettyFileSize(_vProperties.Size * 2);
			textBoxComment.Text = _vProperties.Comment;

			// share links
			if (_vProperties != null
				&& _vProperties.SharedPaths != null
				&& _vProperties.SharedPaths.Length > 1)
			{
				// There is always one share path, and we don't want to see it,
				// so any hidden folders will have more than one share path.
				listBoxShareLinks.BeginUpdate();
				// filled anew each time the properties are loaded (after an undelete too)
				listBoxShareLinks.Items.Clear();
				listBoxShareLinks.Visible = true;
				labelShareLinks.Text = String.Format(
					Resources.DialogStrings.GetString("FormFolderProperties_labelShareLinks"),
					this._vFolder.Name
					);
				// A failure while resolving shares keeps the entries added so far. EndUpdate in
				// finally always runs, so the list box resumes drawing.
				try
				{
					// The paths are copied into a list and sorted case-insensitively, so "$/a/B"
					// comes before "$/A/c" whatever the case.
					List<string> lPaths = new List<string>(_vProperties.SharedPaths);
					lPaths.Sort(StringComparer.OrdinalIgnoreCase);
					foreach (string path in lPaths)
					{
						// The folder's own path is skipped case-insensitively, so only the other
						// share locations are listed.
						if (0 != String.Compare(path, _vFolder.FullPath, true))
						{
							// Each share path is looked up in the client's cached repository tree,
							// starting from the root. For example, "$/x" pinned at version 4 is
							// listed as "$/x (pinned v4)".
							VaultClientRepository r = _gci.ClientInstance.TreeCache.Repository;
							VaultClientFolder vcfShared = r.Root.FindFolderRecursive(path);
							string name = null;
							// A share that cannot be found or has no pin is shown by path alone. A
							// pinned share gets " (pinned vN)" appended.
							if (vcfShared == null || vcfShared.PinFromObjVerID == 0)
							{
								name = path;
							}
							else
							{
								name = String.Format(
									"{0} (pinned v{1})",
									path,
									vcfShared.Version
									);
							}
							listBoxShareLinks.Items.Add(name);
						}
					}
				}
				catch
				{
				}
				finally
				{
					listBoxShareLinks.EndUpdate();
				}
			}
			else
			{
				// With one share path or none, the list box is hidden and the label text comes
				// from the no-shares string, formatted with the folder name.
				listBoxShareLinks.Visible = false;
				labelShareLinks.Text = String.Format(
					Resources.DialogStrings.GetString("FormFolderProperties_stringNoShares"),
					this._vFolder.Name
					);
			}

			// The backup tree is rebuilt on every load, and so also after each undelete.
			LoadBackupTab();
		}

		/// <summary>
		/// Clears and refills the deleted-items list for the folder's full path. Each row is tagged
		/// with its VaultDeletedObject, and files and folders are counted into the shared counters.
		/// </summary>
		private void ListDeletedObjects()
		{
			listViewDeletedObjects.Items.Clear();
			try
			{
				_vDeletedObjects = _gci.ClientInstance.ListDeletedObjects(_vFolder.FullPath, false);
				if (_vDeletedObjects != null && _vDeletedObjects.Length > 0)
				{
					listViewDeletedObjects.BeginUpdate();
					// The list is made visible again here, because an earlier load with nothing
					// deleted hid it.
					listViewDeletedObjects.Visible = true;

					foreach (VaultDeletedObject vObj in _vDeletedObjects)
					{
						// The counts compare Properties for exact equality, while the label below
						// tests the File bit. Names that are not files get a "$" prefix.
						if (vObj.Properties == (int)VaultObjectProperties.Types.File)
						{
							_deletedFiles++;
						}
						else if (vObj.Properties == (int)VaultObjectProperties.Types.Folder)
						{
							_deletedFolders++;
						}

						// Column 0 holds the name and column 1 the deletion date; every row uses
						// image index 0. A deleted folder "src" shows as "$src".
						ListViewItem item = new ListViewItem(new string[]
							{
								((vObj.Properties & (ushort) VaultObjectProperties.Types.File) == (ushort) VaultObjectProperties.Types.File) ? vObj.Name : ("$" + vObj.Name),
								vObj.DeletionDate.ToString()},
							0
							);
						item.Tag = vObj;
						listViewDeletedObjects.Items.Add(item);
					}
					listViewDeletedObjects.EndUpdate();
				}
				else
				{
					listViewDeletedObjects.Visible = false;
					labelNoDeleted.Visible = true;
				}
				// Undelete starts disabled whenever the list is rebuilt, until a row is selected
				// again.
				buttonUndelete.Enabled = (listViewDeletedObjects.SelectedItems.Count > 0);
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex);
				// If listing fails, the dialog is disposed after the error is shown.
				this.Dispose();
			}
		}

		/// <summary>
		/// Rebuilds the backup tree from scratch. It disposes the old BackupDirectory tags, clears
		/// the nodes, then builds one top node for the folder, whose children come from
		/// AddChildrenRecurse.
		/// </summary>
		private void LoadBackupTab()
		{
			if (null != _vFolder)
			{
				this.treeViewBackups.BeginUpdate();
				// The tree this one replaces (after an undelete) first releases the watchers of its
				// BackupDirectory tags, as Dispose does for the last tree.
				Stack<TreeNode> nStack = new Stack<TreeNode>();
				foreach (TreeNode topNode in this.treeViewBackups.Nodes)
				{
					nStack.Push(topNode);
				}
				while (nStack.Count > 0)
				{
					TreeNode tn = nStack.Pop();
					if (tn.Tag is BackupDirectory)
					{
						((BackupDirectory)tn.Tag).Dispose();
					}
					foreach (TreeNode child in tn.Nodes)
					{
						nStack.Push(child);
					}
				}
				// Cleared only after the walk, because the walk reads the old nodes.
				this.treeViewBackups.Nodes.Clear();

				// Image indexes 0 and 1 are a folder node's normal and selected images. File and
				// backup nodes use 2 for both.
				TreeNode top = new TreeNode(_vFolder.Name, 0, 1, AddChildrenRecurse(_vFolder.Name, _vFolder, true));
				// The top node's Tag is the folder, as it is for every folder node.
				// menuItemDiff_Click relies on this when it reads node.Parent.Parent.Tag.
				top.Tag = _vFolder;
				// A folder node is only given children that hold backups, so an empty top node
				// means no file in this tree has a backup, and the tab stays empty.
				if (top.GetNodeCount(true) > 0)
				{
					this.treeViewBackups.Nodes.Add(top);
				}

				this.treeViewBackups.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the child nodes for one tree object. For a folder these are the file nodes that
		/// have backups, then the subfolder nodes that lead to backups; for a file, one leaf per
		/// backup file. An empty array means there is nothing to show.
		/// </summary>
		private TreeNode[] AddChildrenRecurse(string name, VaultClientTreeObject obj, bool isDirectory)
		{
			ArrayList al = new ArrayList();
			if (isDirectory)
			{
				//add files
				VaultClientFileColl files = ((VaultClientFolder)obj).Files;
				foreach (VaultClientFile vf in files)
				{
					// Each file is visited as a non-directory to list its backup files. It is only
					// added to the tree when at least one backup exists.
					TreeNode[] tnCh = AddChildrenRecurse(vf.Name, vf, false);
					if (null != tnCh && tnCh.Length > 0)
					{
						// The recursive call listed the backups with a directory object that had
						// no watcher. A second BackupDirectory, with its watcher started, becomes
						// the file node's Tag, and RefreshBackupNodes reads it back as the parent
						// of a backup leaf.
						int i = al.Add(new TreeNode(vf.Name, 2, 2, tnCh));
						((TreeNode)al[i]).Tag = GetBackupDirectory(vf, true);
					}
				}

				//add folders
				VaultClientFolderColl folders = ((VaultClientFolder)obj).Folders;
				foreach (VaultClientFolder f in folders)
				{
					// Working-folder metadata and backup folders are left out of the tree, so they
					// are never scanned for backups themselves.
					if (f.Name != "_sgvault" && f.Name != "_sgbak")
					{
						TreeNode[] tnCh = AddChildrenRecurse(f.Name, f, true);
						if (null != tnCh && tnCh.Length > 0)
						{
							// Folder nodes are kept only when some descendant file has a backup,
							// so the tree holds only paths that lead to backups.
							int i = al.Add(new TreeNode(f.Name, 0, 1, tnCh));
							((TreeNode)al[i]).Tag = f;
						}
					}
				}

			}
			else
			{
				// Built without a watcher and used only to enumerate this file's backups.
				BackupDirectory dir = GetBackupDirectory((VaultClientFile)obj, false);
				foreach (BackupFile bf in dir.GetBackupFiles())
				{
					// The tab in the label is part of the node text that AddBackupListViewItem
					// searches with LastIndexOf.
					int i = al.Add(new TreeNode(bf.Filename + " backup\tcreated\t" + bf.DisplayDate,2,2));
					((TreeNode)al[i]).Tag = bf;
				}
			}

			// ToArray(Type) yields a typed TreeNode array, which is empty when nothing was added.
			return (TreeNode[])al.ToArray(typeof(TreeNode));
		}

		/// <summary>
		/// Works out where backups of vFile are kept and wraps that location in a BackupDirectory.
		/// If a settings read or the working-folder lookup throws, or the file has no working
		/// folder, backupLocation keeps its initial value and a directory is still returned.
		/// </summary>
		private BackupDirectory GetBackupDirectory(VaultClientFile vFile, bool bActivateBackupDirectoryFileSystemWatcher)
		{
			string backupLocation = String.Empty;
			try
			{
				// as the backups are made (BackupFile.GetBackupLocation): in the working folder unless a backup location is set and chosen
				bool bUseWorkingFolder = true;
				// A nonempty BackupLocation setting lets the BackupFilesInWorkingFolder flag
				// decide. Without that setting, the working folder is used.
				if (LocalSettings.GetString("BackupLocation").Length > 0)
				{
					bUseWorkingFolder = LocalSettings.GetBool("BackupFilesInWorkingFolder");
				}

				// Use working folder configuration
				if (true == bUseWorkingFolder)
				{
					WorkingFolder wf = _gci.ClientInstance.GetWorkingFolder(vFile);
					if (null != wf)
					{
						// Backups sit in a subfolder named WorkingFolder.BackupFolderName inside
						// the file's local working folder.
						backupLocation = Path.Combine(wf.GetLocalFolderPath(), WorkingFolder.BackupFolderName);
					}
				}
				else
				{
					backupLocation = LocalSettings.GetString("BackupLocation");
					if (backupLocation != null && backupLocation.Length > 0)
					{
						//snip off "$/"
						string fullpath = Path.GetDirectoryName(vFile.FullPath.Remove(0, 2));
						backupLocation = Path.Combine(backupLocation, fullpath);
					}
				}
			}
			catch (Exception)
			{
			}

			BackupDirectory backup = new BackupDirectory(backupLocation, vFile);
			// A watcher is only started when the folder exists, and only for the directories kept
			// on tree nodes. Those are the ones Dispose releases.
			if (bActivateBackupDirectoryFileSystemWatcher && Directory.Exists(backupLocation))
			{
				backup.ActivateWatcher();
			}

			return backup;
		}

		/// <summary>
		/// Adds a list row for a backup leaf. For a folder or file node it recurses into every
		/// child, so choosing a folder queues every backup beneath it. A backup already in the
		/// list, judged by BackupFile.Equals against the row tags, is skipped.
		/// </summary>
		private void AddBackupListViewItem(TreeNode selection)
		{
			//dig until we get to a backup file
			if (selection.Tag.GetType() == typeof(BackupFile))
			{
				bool isNew = true;
				BackupFile existing = (BackupFile)selection.Tag;

				foreach (ListViewItem i in this.sortedListViewBackups.Items)
				{
					if (existing.Equals((BackupFile)i.Tag))
					{
						isNew = false;
						break;
					}
				}

				if (isNew)
				{
					string name = string.Copy(selection.FullPath);
					// Tree labels are "folder\...\file\leaf text". Cutting from the last
					// occurrence of the leaf text, minus one character for the path separator,
					// leaves the file's path. For example, "Top\sub\a.txt\a.txt backup..." becomes
					// "Top\sub\a.txt".
					name = name.Substring(0, name.LastIndexOf(selection.Text) - 1);
					ListViewItem item = new ListViewItem();
					item.Tag = existing;
					item.Text = name;
					// Sub-items follow the column headers: path, creation date, version.
					item.SubItems.Add(existing.DisplayDate);
					item.SubItems.Add(existing.DisplayVersion);
					this.sortedListViewBackups.Items.Add(item);
				}
			}
			else
			{
				foreach (TreeNode node in selection.Nodes)
				{
					AddBackupListViewItem(node);
				}
			}
		}

		/// <summary>
		/// Shared by the Restore and Delete buttons, which pass all rows, and by the menu items and
		/// the Delete key, which pass only the selection. A restore first refuses when two rows
		/// share a file name or any row lacks a baseline. The user then confirms the list of names,
		/// each backup is restored or deleted, the tree is updated and the handled rows leave the
		/// list.
		/// </summary>
		private void RestoreOrDelete(bool restore, bool all)
		{
			string message = "";
			string title = "";
			if (restore)
			{
				string files = "";
				if (Duplicates(all, ref files))
				{
					// Both checks run before the confirmation, so nothing is restored when either
					// one fails.
					MessageBox.Show(this, "Restore operation cannot be completed.  Multiple backups of the following file(s) were detected in the selection: " + files);
					return;
				}

				// Reset because Duplicates has already appended to it.
				files = "";
				if (MissingBaselines(all, ref files))
				{
					MessageBox.Show(this, "Restore operation cannot be completed.  Baseline information was not found for: " + files);
					return;
				}
				message = "Restoring a backup file will overwirite your working folder copy of the file.  Restore the backup file(s):  {0} ?";
				title = "Restore?";
			}
			else
			{
				message = "Permanently delete the following backup file(s):  {0} ?";
				title = "Delete?";
			}

			ArrayList al = new ArrayList();
			string name = "";
			// With "all" the whole list is acted on; otherwise only the selection is.
			IList items = (!all) ? this.sortedListViewBackups.SelectedItems as IList : this.sortedListViewBackups.Items as IList;
			foreach (ListViewItem i in items)
			{
				al.Add((BackupFile)i.Tag);
				name += ((BackupFile)i.Tag).Name + ", ";
			}
			// The trailing ", " is stripped: "a, b, " becomes "a, b".
			name = name.TrimEnd();
			name = name.TrimEnd(',');

			// Cancel leaves the backups, the tree and the list untouched.
			DialogResult dlg = MessageBox.Show(this, string.Format(message, name), title, MessageBoxButtons.OKCancel);
			if (dlg == DialogResult.OK)
			{
				this.treeViewBackups.BeginUpdate();
				foreach (BackupFile bf in al)
				{
					if (restore)
					{
						bf.RestoreBackup(this._gci.ClientInstance);
						// After each restore, RefreshBackupNodes checks the file's watcher for
						// created or deleted backups and updates that file node's children.
						RefreshBackupNodes(bf);
					}
					else
					{
						bf.DeleteBackup();
					}
				}

				// Deleted backups lose their tree nodes afterward, along with any ancestors left
				// empty by RemoveNode. After a restore, the nodes are refreshed per file instead.
				if (!restore)
				{
					RemoveNodes(al);
				}

				this.treeViewBackups.EndUpdate();

				// For a partial action, each handled row is removed from the list. The final Clear
				// then empties either the selection or, with "all", the entire list.
				if (!all)
				{
					foreach (ListViewItem i in items)
					{
						this.sortedListViewBackups.Items.Remove(i);
					}
				}

				items.Clear();

			}
		}

		/// <summary>
		/// Collects every row whose BackupFile has no baseline version as "path (date), ", trims
		/// the last separator, and returns true if any row lacks a baseline.
		/// </summary>
		private bool MissingBaselines(bool restoreAll, ref string files)
		{
			bool ret = false;
			IList items = (!restoreAll) ? this.sortedListViewBackups.SelectedItems as IList : this.sortedListViewBackups.Items as IList;

			foreach (ListViewItem i in items)
			{
				if (!((BackupFile)i.Tag).HasBaselineVersion)
				{
					files += i.Text + " (" + i.SubItems[1].Text + "), ";
					ret = true;
				}
			}

			files = files.TrimEnd();
			files = files.TrimEnd(',');

			return ret;
		}

		/// <summary>
		/// For rows A, B and C where A and C share a file name, A's inner loop stops at itself at
		/// once, B matches nothing, and C's loop meets A first, so only C's text is reported and
		/// the result is true.
		/// </summary>
		private bool Duplicates(bool restoreAll, ref string files)
		{
			bool ret = false;

			IList items = (!restoreAll) ? this.sortedListViewBackups.SelectedItems as IList : this.sortedListViewBackups.Items as IList;

			foreach (ListViewItem i in items)
			{
				// The inner loop stops when it reaches the item itself, so each item is compared
				// only with the items before it. Each file name is reported once, guarded by the
				// IndexOf check.
				foreach (ListViewItem s in items)
				{
					BackupFile b1 = (BackupFile)i.Tag;
					BackupFile b2 = (BackupFile)s.Tag;
					if (b1.Equals(b2))
					{
						break;
					}

					// Two distinct backups with the same file name in one restore set would
					// overwrite the same working file, so restore refuses to run.
					if (b1.Filename.Equals(b2.Filename) && files.IndexOf(i.Text + ",") == -1)
					{
						files += i.Text + ", ";
						ret = true;
					}
				}
			}

			files = files.TrimEnd();
			files = files.TrimEnd(',');

			return ret;
		}

		/// <summary>
		/// The backup must still have a leaf in the tree; the leaf's parent is the file node whose
		/// Tag is a BackupDirectory.
		/// </summary>
		private void RefreshBackupNodes(BackupFile tag)
		{
			TreeNode tn = treeViewBackups.FindNodeUsingEquals(tag);
			TreeNode parentTn = tn.Parent;
			BackupDirectory backupDir = (BackupDirectory)parentTn.Tag;
			// The directory is only rescanned when the watcher has seen files created or deleted;
			// otherwise the existing child nodes stand.
			if (backupDir.Created || backupDir.Deleted)
			{
				ArrayList existing = new ArrayList();
				ArrayList newAdds = new ArrayList();
				ArrayList deletes = new ArrayList();

				// The current leaf tags are the baseline that GetChanges compares against.
				foreach (TreeNode fileNode in parentTn.Nodes)
				{
					existing.Add((BackupFile)fileNode.Tag);
				}

				// GetChanges compares the current child tags against disk and fills the lists of
				// added and removed backups.
				backupDir.GetChanges(existing, ref newAdds, ref deletes);

				if (null != newAdds && newAdds.Count > 0)
				{
					foreach (BackupFile bf in newAdds)
					{
						// A backup already present anywhere in the tree is not added twice.
						if (treeViewBackups.FindNodeUsingEquals(bf) == null)
						{
							// Each new leaf gets a Tag, so later equality lookups, View and Diff
							// work on it.
							int idx = parentTn.Nodes.Add(new TreeNode(bf.Filename + " backup created " + bf.DisplayDate, 2, 2));
							parentTn.Nodes[idx].Tag = bf;
						}
					}
				}

				if (null != deletes && deletes.Count > 0)
				{
					ArrayList al = new ArrayList();
					foreach (BackupFile bf in deletes)
					{
						al.Add(bf);
					}

					// Removed backups go through RemoveNodes, which can also prune the file node
					// and any folders left empty.
					RemoveNodes(al);
				}
			}
		}

		/// <summary>
		/// A null list returns at once. Each tag's node is found by equality across the whole tree;
		/// a tag with no node gives null, which RemoveNode ignores.
		/// </summary>
		private void RemoveNodes(ArrayList nodeTags)
		{
			if (null == nodeTags)
			{
				return;
			}

			foreach (BackupFile tag in nodeTags)
			{
				RemoveNode(treeViewBackups.FindNodeUsingEquals(tag));
			}
		}

		/// <summary>
		/// A leaf always has no children, so it is always removed. For a lone leaf under file node
		/// F under folder T: the leaf is removed from F, F now has no children and is removed from
		/// T, and T, once empty and equal to the view's TopNode, leaves the tree.
		/// </summary>
		private void RemoveNode(TreeNode node)
		{
			if (null == node)
			{
				return;
			}

			TreeNode tn = node;

			// This walks upward, removing each node that has become childless. When it reaches the
			// top node, that node leaves the tree and the loop ends.
			while (tn.GetNodeCount(true) < 1)
			{
				if (tn == treeViewBackups.TopNode)
				{
					treeViewBackups.Nodes.Remove(tn);
					break;
				}

				TreeNode deletePlease = tn;
				tn = tn.Parent;
				tn.Nodes.Remove(deletePlease);
			}
		}

		private void listViewDeletedObjects_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonUndelete.Enabled = (listViewDeletedObjects.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Collects the VaultDeletedObject tags of all selected rows and undeletes them in one
		/// call, then reloads the whole dialog.
		/// </summary>
		private void buttonUndelete_Click(object sender, System.EventArgs e)
		{
			ArrayList objsToUnDelete = new ArrayList();
			foreach (ListViewItem curListItem in listViewDeletedObjects.SelectedItems)
			{
				objsToUnDelete.Add((VaultDeletedObject)curListItem.Tag);
			}
			this.Cursor = Cursors.WaitCursor;
			_gci.Undelete((VaultDeletedObject[])objsToUnDelete.ToArray(typeof(VaultDeletedObject)));
			// Properties are fetched again so that the counts and version reflect the undelete
			// before the tabs are rebuilt.
			_vProperties = _gci.ClientInstance.GetFolderProperties(_vFolder.FullPath, _vFolder.ObjVerID);

			LoadProperties();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Cloaks or uncloaks with the new Checked value, so each toggle takes effect at once, with
		/// no OK step.
		/// </summary>
		private void checkBoxCloak_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkBoxCloak.Enabled)
			{
				_gci.ClientInstance.CloakOrUnCloak(_vFolder.FullPath, checkBoxCloak.Checked);
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.FolderProperties);
		}

		private void copyPath_Click(object sender, System.EventArgs e)
		{
			// Copies the label text, which for a labeled folder includes the appended origin.
			Clipboard.SetDataObject(this.labelFolderName.Text);
		}

		private void treeViewBackups_DoubleClick(object sender, System.EventArgs e)
		{
			if (null != this.treeViewBackups.SelectedNode)
			{
				AddBackupListViewItem(this.treeViewBackups.SelectedNode);
			}
		}

		private void sortedListViewBackups_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Keys key = e.KeyCode;
			switch (key)
			{
				case Keys.Delete:
					// Delete acts only on the selected rows, and only while the backups tab is
					// showing.
					if (this.tabPageBackups.Equals(this.tabControlProperties.SelectedTab) && this.sortedListViewBackups.SelectedItems.Count > 0)
					{
						RestoreOrDelete(false, false);
					}
					break;

				// Ctrl+A selects every row while the backups tab is showing; a plain A does
				// nothing.
				case Keys.A:
					if (e.Control && this.tabPageBackups.Equals(this.tabControlProperties.SelectedTab))
					{
						foreach (ListViewItem i in this.sortedListViewBackups.Items)
						{
							i.Selected = true;
						}
					}
					break;
			}

		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			if (null != this.treeViewBackups.SelectedNode)
			{
				AddBackupListViewItem(this.treeViewBackups.SelectedNode);
			}
		}

		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			this.sortedListViewBackups.Items.Clear();
		}

		/// <summary>
		/// The Delete and Restore buttons act on every row in the list, not only on the selected
		/// ones.
		/// </summary>
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			if (this.sortedListViewBackups.Items.Count > 0)
			{
				RestoreOrDelete(false, true);
			}
		}

		private void buttonRestore_Click(object sender, System.EventArgs e)
		{
			if (this.sortedListViewBackups.Items.Count > 0)
			{
				RestoreOrDelete(true, true);
			}
		}

		/// <summary>
		/// The list and the tree share this one menu, and SourceControl tells which one opened it.
		/// On the tree, a backup leaf offers Add, Diff and View, and any other node offers Add All.
		/// </summary>
		private void contextMenuBackup_Popup(object sender, System.EventArgs e)
		{
			if (this.contextMenuBackup.SourceControl.Equals(this.sortedListViewBackups))
			{
				bool selection = false;
				bool multiselect = false;
				if (null != this.sortedListViewBackups.SelectedItems && this.sortedListViewBackups.SelectedItems.Count > 0)
				{
					selection = true;
					if (this.sortedListViewBackups.SelectedItems.Count > 1)
					{
						multiselect = true;
					}
				}

				// The menu is rebuilt on every popup from the same MenuItem objects, so only the
				// actions that fit the current source and selection appear.
				this.contextMenuBackup.MenuItems.Clear();
				if (selection)
				{
					this.contextMenuBackup.MenuItems.Add(this.menuItemClear);
					if (!multiselect)
					{
						this.contextMenuBackup.MenuItems.Add(this.menuItemView);
						this.contextMenuBackup.MenuItems.Add(this.menuItemDiff);
					}
					this.contextMenuBackup.MenuItems.Add(this.menuItemDelete);
					this.contextMenuBackup.MenuItems.Add(this.menuItemRestore);
				}

				if (this.sortedListViewBackups.Items.Count > 0)
				{
					this.contextMenuBackup.MenuItems.Add(this.menuItemSelectAll);
				}
			}
			else
			{
				this.contextMenuBackup.MenuItems.Clear();
				if (null != this.treeViewBackups.SelectedNode)
				{
					if (this.treeViewBackups.SelectedNode.Tag.GetType() == typeof(BackupFile))
					{
						this.contextMenuBackup.MenuItems.Add(this.menuItemAdd);
						this.contextMenuBackup.MenuItems.Add(this.menuItemDiff);
						this.contextMenuBackup.MenuItems.Add(this.menuItemView);
					}
					else
					{
						this.contextMenuBackup.MenuItems.Add(this.menuItemAddAll);
					}
				}
			}
		}

		private void menuItemAdd_Click(object sender, System.EventArgs e)
		{
			AddBackupListViewItem(this.treeViewBackups.SelectedNode);
		}

		/// <summary>
		/// Makes the same call as menuItemAdd_Click; AddBackupListViewItem recurses when the node
		/// is not a backup leaf.
		/// </summary>
		private void menuItemAddAll_Click(object sender, System.EventArgs e)
		{
			AddBackupListViewItem(this.treeViewBackups.SelectedNode);
		}

		/// <summary>
		/// Removes the selected rows from the list only; the backup files on disk are untouched.
		/// </summary>
		private void menuItemClear_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem item in this.sortedListViewBackups.SelectedItems)
			{
				this.sortedListViewBackups.Items.Remove(item);
			}

			this.sortedListViewBackups.SelectedItems.Clear();
		}

		private void menuItemDelete_Click(object sender, System.EventArgs e)
		{
			RestoreOrDelete(false, false);
		}

		private void menuItemRestore_Click(object sender, System.EventArgs e)
		{
			RestoreOrDelete(true, false);
		}

		private void menuItemSelectAll_Click(object sender, System.EventArgs e)
		{
			foreach (ListViewItem item in this.sortedListViewBackups.Items)
			{
				item.Selected = true;
			}
		}

		private void menuItemView_Click(object sender, System.EventArgs e)
		{
			BackupFile backup;
			ListViewItem item;
			TreeNode node;
			if (contextMenuBackup.SourceControl == sortedListViewBackups)
			{
				// The menu only offers View with exactly one selected row, so index 0 exists.
				item = this.sortedListViewBackups.SelectedItems[0];
				backup = (BackupFile)item.Tag;
			}
			else
			{
				node = this.treeViewBackups.SelectedNode;
				backup = (BackupFile)node.Tag;
			}

			// The copy keeps the backup's file name inside a fresh temp path from _gci,
			// overwriting any file already there.
			string bakPath = _gci.MakeTempPath();
			string copyPath = Path.Combine(bakPath, backup.Filename);
			File.Copy(backup.DiskPath, copyPath, true);
			// The copy in a temp folder is made read-only, so viewing it cannot change the backup
			// on disk.
			File.SetAttributes(copyPath, FileAttributes.ReadOnly);

			_gci.ViewLocalFile(copyPath);
		}

		private void menuItemDiff_Click(object sender, System.EventArgs e)
		{
			//get backup and node
			BackupFile backup;
			TreeNode node;

			if (contextMenuBackup.SourceControl == sortedListViewBackups)
			{
				// As with View, the menu offers Diff from the list only when exactly one row is
				// selected.
				ListViewItem item = this.sortedListViewBackups.SelectedItems[0];
				backup = (BackupFile)item.Tag;

				// The tree node is needed for its parent, so the backup is looked up by equality
				// from the list row.
				node = this.treeViewBackups.FindNodeUsingEquals(backup);
			}
			else
			{
				node = this.treeViewBackups.SelectedNode;
				backup = (BackupFile)node.Tag;
			}
			// The file node's Tag is its BackupDirectory, so the file is taken from its folder node.
			VaultClientFile vFile = ((VaultClientFolder)node.Parent.Parent.Tag).Files.Get(node.Parent.Text);

			_gci.DiffBackup(vFile, backup.DiskPath);
		}
		#endregion Events
	}
}
