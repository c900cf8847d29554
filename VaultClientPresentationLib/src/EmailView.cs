/*
 * A user control for managing email watchers. The user subscribes or unsubscribes email
 * notification for whichever folder or file is selected in the repository explorer, and edits the
 * account's email address. Selection events from the explorer tree and file list run
 * UpdateSelectedFolder or UpdateSelectedFile. These first pass the HasEmailAddress gate, then set
 * CurrentPathSelection and then CurrentObjidSelection; that setter asks the client instance
 * whether a watcher exists and toggles the Add and Delete buttons through
 * CurrentObjectIsSubscribed. Every change to subscriptions ends by reloading the watcher list from
 * _gci.ClientInstance.SubscribedWatchers. Busy, connection and repository events enable, disable
 * or clear the panel, and Dispose detaches every handler the constructor attached.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	public class EmailView : System.Windows.Forms.UserControl, IViewControl
	{
		/// <summary>
		/// Exactly one of Add and Delete is enabled after a set, and the status text names
		/// _currentPathSelection, so the path must already be current when this is assigned.
		/// </summary>
		public bool CurrentObjectIsSubscribed
		{
			get
			{
				return _currentObjectIsSubscribed;
			}
			set
			{
				_currentObjectIsSubscribed = value;
				if(value == false)
				{
					toolBarButton_Add.Enabled = true;
					toolBarButton_Delete.Enabled = false;
					textBox1.Text = "Click the Add button to start monitoring changes to " + _currentPathSelection;
				}
				else
				{
					toolBarButton_Add.Enabled = false;
					toolBarButton_Delete.Enabled = true;
					textBox1.Text = "Click the Delete button to stop monitoring changes to " + _currentPathSelection;
				}
			}
		}

		/// <summary>
		/// Write-only; the Tag of each toolbar button holds a format string whose {0} receives the
		/// path, so selecting path P gives the tooltip "Add a new email watcher for P".
		/// </summary>
		private string CurrentPathSelection
		{
			set
			{
				_currentPathSelection = value;
				toolBarButton_Add.ToolTipText = String.Format((string)toolBarButton_Add.Tag, value);
				toolBarButton_Delete.ToolTipText = String.Format((string)toolBarButton_Delete.Tag, value);
				textBox1.Text = (string)textBox1.Tag;
			}
		}

		/// <summary>
		/// Assigning this, even to its own value, re-queries the client for a watcher on the object
		/// and refreshes the buttons and status text; several handlers rely on that self-assignment
		/// after subscriptions change.
		/// </summary>
		private long CurrentObjidSelection
		{
			get
			{
				return _currentObjidSelection;
			}
			set
			{
				_currentObjidSelection = value;
				// HasWatcher also writes the found watcher type into _currentWatcherType through
				// the out parameter.
				if(_gci.ClientInstance.HasWatcher(value, out _currentWatcherType))
				{
					CurrentObjectIsSubscribed = true;
				}
				else
				{
					CurrentObjectIsSubscribed = false;
				}
			}
		}

		/// <summary>
		/// The client wrapper that supplies the explorer controls, event engine, connection and
		/// watcher list used throughout.
		/// </summary>
		private GUIClientInstance		_gci;
		private long					_currentObjidSelection;
		private VaultWatcherType		_currentWatcherType;
		private string					_currentPathSelection = "";
		private bool					_currentObjectIsSubscribed;	// Denotes if the current object is subscribed (NOT necessarily the type of this object)

		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton_Add;
		private System.Windows.Forms.ToolBarButton toolBarButton_Delete;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.TextBox textBox_EmailAddress;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.ListView listView_EmailWatchers;
		private System.Windows.Forms.ColumnHeader ColumnHeader;
		private System.Windows.Forms.Button button_ChangeAddress;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem Delete;
		private System.Windows.Forms.TextBox textBox1;

		/// <summary>
		/// Handlers attached here are detached in Dispose with matching delegates; both lists must
		/// stay in step.
		/// </summary>
		public EmailView( GUIClientInstance gci )
		{
			InitializeComponent();

			_gci = gci;

			// Set up our event handlers
			_gci.Repository_Explorer.FolderTree.AfterSelect += new TreeViewEventHandler(UpdateSelectedFolder);
			// Refocusing the tree re-runs the folder update, so returning from the file list
			// restores the folder's subscription state.
			_gci.Repository_Explorer.FolderTree.GotFocus += new EventHandler(UpdateSelectedFolder2);
			((System.Windows.Forms.ListView)_gci.Repository_Explorer.FileList).SelectedIndexChanged += new EventHandler(UpdateSelectedFile);

			// Let us know when the busy state changes
			_gci.EventEngine.addListener( this, typeof(BusyStateChangedEvent) );
			// Let us know when connection state changes
			_gci.EventEngine.addListener( this, typeof(ConnectionStateChangedEvent) );
			// Let us know when active repository changes
			_gci.EventEngine.addListener( this, typeof(ActiveRepositoryChangedEvent) );

			// Every input starts disabled; connection events and selection changes enable them
			// later.
			toolBarButton_Add.Enabled = false;
			toolBarButton_Delete.Enabled = false;

			textBox_EmailAddress.Enabled = false;
			button_ChangeAddress.Enabled = false;
		}

		/// <summary>
		/// Besides answering, this sets the controls. With no stored address, it disables Add and
		/// Delete and enables Change Address only when connected and the box has text. With an
		/// address, Change Address is enabled only while the box differs from it: stored "a@x" with
		/// box "a@x" gives disabled, and typing "b@x" enables it.
		/// </summary>
		public bool HasEmailAddress()
		{
			if((_gci.ClientInstance.EmailAddress == null) || (_gci.ClientInstance.EmailAddress == string.Empty))
			{
				textBox1.Text = "You have not configured an email address.  Please provide one below.";
				toolBarButton_Add.Enabled = false;
				toolBarButton_Delete.Enabled = false;
				
				if(_gci.ClientInstance.Connection.Connected)
				{
					if(textBox_EmailAddress.Text.Length > 0)
					{
						button_ChangeAddress.Enabled = true;
					}
					else
					{
						button_ChangeAddress.Enabled = false;
					}
				}
				else
				{
					button_ChangeAddress.Enabled = false;
				}

				return false;
			}
			else if(bFirstCheck == true)
			{
				textBox_EmailAddress.Text = _gci.ClientInstance.EmailAddress;
				bFirstCheck = false;
			}

			if(textBox_EmailAddress.Text != _gci.ClientInstance.EmailAddress)
			{
				button_ChangeAddress.Enabled = true;
			}
			else
			{
				button_ChangeAddress.Enabled = false;
			}

			return true;
		}

		public ViewControlType GetControlType()
		{
			return ViewControlType.ChangeSetView;
		}

		/// <summary>
		/// Delegate removal works with new instances because delegates compare equal by target and
		/// method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock(this)
				{
					// The explorer and its controls are checked for null before detaching.
					if( _gci.Repository_Explorer != null && _gci.Repository_Explorer.FolderTree != null )
					{
						// Clean up our event handlers
						_gci.Repository_Explorer.FolderTree.AfterSelect -= new TreeViewEventHandler(UpdateSelectedFolder);
						_gci.Repository_Explorer.FolderTree.GotFocus -= new EventHandler(UpdateSelectedFolder2);
					}
					if( _gci.Repository_Explorer != null && _gci.Repository_Explorer.FileList != null )
					{
						((System.Windows.Forms.ListView)_gci.Repository_Explorer.FileList).SelectedIndexChanged -= new EventHandler(UpdateSelectedFile);
					}

					_gci.EventEngine.removeListener( this, typeof(BusyStateChangedEvent) );
					_gci.EventEngine.removeListener( this, typeof(ConnectionStateChangedEvent) );
					_gci.EventEngine.removeListener( this, typeof(ActiveRepositoryChangedEvent) );
				}

				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EmailView));
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButton_Add = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton_Delete = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.textBox_EmailAddress = new System.Windows.Forms.TextBox();
			this.label26 = new System.Windows.Forms.Label();
			this.listView_EmailWatchers = new System.Windows.Forms.ListView();
			this.ColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.Delete = new System.Windows.Forms.MenuItem();
			this.button_ChangeAddress = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.toolBarButton_Add,
																						 this.toolBarButton_Delete});
			this.toolBar1.Divider = false;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(752, 26);
			this.toolBar1.TabIndex = 1;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButton_Add
			// 
			this.toolBarButton_Add.ImageIndex = 0;
			this.toolBarButton_Add.Tag = "Add a new email watcher for {0}";
			this.toolBarButton_Add.Text = "Add";
			// 
			// toolBarButton_Delete
			// 
			this.toolBarButton_Delete.ImageIndex = 1;
			this.toolBarButton_Delete.Tag = "Delete email watcher for {0}";
			this.toolBarButton_Delete.Text = "Delete";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// textBox_EmailAddress
			// 
			this.textBox_EmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.textBox_EmailAddress.Location = new System.Drawing.Point(456, 360);
			this.textBox_EmailAddress.Name = "textBox_EmailAddress";
			this.textBox_EmailAddress.Size = new System.Drawing.Size(168, 20);
			this.textBox_EmailAddress.TabIndex = 3;
			this.textBox_EmailAddress.Text = "";
			this.textBox_EmailAddress.TextChanged += new System.EventHandler(this.textBox_EmailAddress_TextChanged);
			// 
			// label26
			// 
			this.label26.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.label26.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label26.Location = new System.Drawing.Point(272, 360);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(184, 24);
			this.label26.TabIndex = 6;
			this.label26.Text = "Email Address:";
			this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// listView_EmailWatchers
			// 
			this.listView_EmailWatchers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listView_EmailWatchers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									  this.ColumnHeader});
			this.listView_EmailWatchers.ContextMenu = this.contextMenu1;
			this.listView_EmailWatchers.FullRowSelect = true;
			this.listView_EmailWatchers.Location = new System.Drawing.Point(0, 46);
			this.listView_EmailWatchers.Name = "listView_EmailWatchers";
			this.listView_EmailWatchers.Size = new System.Drawing.Size(752, 312);
			this.listView_EmailWatchers.TabIndex = 2;
			this.listView_EmailWatchers.View = System.Windows.Forms.View.Details;
			this.listView_EmailWatchers.DoubleClick += new System.EventHandler(this.listView_EmailWatchers_DoubleClick);
			this.listView_EmailWatchers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listView_EmailWatchers_KeyUp);
			this.listView_EmailWatchers.SelectedIndexChanged += new System.EventHandler(this.listView_EmailWatchers_SelectedIndexChanged);
			// 
			// ColumnHeader
			// 
			this.ColumnHeader.Text = "Watched Path";
			this.ColumnHeader.Width = 500;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.Delete});
			// 
			// Delete
			// 
			this.Delete.Index = 0;
			this.Delete.Text = "Delete";
			this.Delete.Click += new System.EventHandler(this.Delete_Click);
			// 
			// button_ChangeAddress
			// 
			this.button_ChangeAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right))));
			this.button_ChangeAddress.Enabled = false;
			this.button_ChangeAddress.Location = new System.Drawing.Point(624, 360);
			this.button_ChangeAddress.Name = "button_ChangeAddress";
			this.button_ChangeAddress.Size = new System.Drawing.Size(120, 23);
			this.button_ChangeAddress.TabIndex = 4;
			this.button_ChangeAddress.Text = "Change Address";
			this.button_ChangeAddress.Click += new System.EventHandler(this.button_ChangeAddress_Click);
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(6, 26);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(736, 16);
			this.textBox1.TabIndex = 1;
			this.textBox1.Text = "Select an item in the tree to start receiving email notification for changes.";
			// 
			// EmailView
			// 
			this.Controls.Add(this.listView_EmailWatchers);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.button_ChangeAddress);
			this.Controls.Add(this.textBox_EmailAddress);
			this.Controls.Add(this.label26);
			this.Controls.Add(this.toolBar1);
			this.Name = "EmailView";
			this.Size = new System.Drawing.Size(752, 392);
			this.ResumeLayout(false);

		}
		#endregion

		private void UpdateSelectedFolder2( Object sender, EventArgs e )
		{
			UpdateSelectedFolder();
		}

		private void UpdateSelectedFolder( Object sender, TreeViewEventArgs e )
		{
			UpdateSelectedFolder();
		}

		/// <summary>
		/// Without an address this returns before anything else, so the watcher list is not
		/// reloaded. A null folder keeps the previous path and object ID.
		/// </summary>
		private void UpdateSelectedFolder()
		{
			// You need to have an email account configured to add or delete email watchers,
			// so check that here.
			if(!HasEmailAddress())
			{
				return;
			}

			VaultClientFolder selFolder = _gci.Repository_Explorer.GetSelectedFolder();

			if(selFolder != null)
			{
				toolBarButton_Add.Enabled = true;
				// Path before ID: the ID setter's status text reads the path.
				CurrentPathSelection = selFolder.FullPath;
				CurrentObjidSelection = selFolder.ID;
			}

			// Repopulate email watchers
			LoadWatchers(_gci.ClientInstance.SubscribedWatchers);
		}

		private void UpdateSelectedFile()
		{
			// You need to have an email account configured to add or delete email watchers,
			// so check that here.
			if(!HasEmailAddress())
			{
				return;
			}

			// Exactly one selected file drives the selection; zero or several show a message and
			// disable both buttons, but the list is still reloaded.
			if(((System.Windows.Forms.ListView)_gci.Repository_Explorer.FileList).SelectedItems.Count == 1)
			{
				toolBarButton_Add.Enabled = true;

				// Display info on the selected file
				VaultClientFile selFile = (VaultClientFile)((System.Windows.Forms.ListView)_gci.Repository_Explorer.FileList).SelectedItems[0].Tag;
				// An item with a null Tag keeps the previous path and ID.
				if (null != selFile)
				{
					CurrentPathSelection = selFile.FullPath;
					CurrentObjidSelection = selFile.ID;
				}
			}
			else if(((System.Windows.Forms.ListView)_gci.Repository_Explorer.FileList).SelectedItems.Count == 0)
			{
				textBox1.Text = "You have no files selected.  Please select a file or a folder.";
				toolBarButton_Add.Enabled = false;
				toolBarButton_Delete.Enabled = false;
			}
			else
			{
				textBox1.Text = "You have multiple files selected.  Please select only one file.";
				toolBarButton_Add.Enabled = false;
				toolBarButton_Delete.Enabled = false;
			}

			// Repopulate email watchers
			LoadWatchers(_gci.ClientInstance.SubscribedWatchers);
		}

		private void UpdateSelectedFile( Object sender, EventArgs e )
		{
			UpdateSelectedFile();
		}

		/// <summary>
		/// Add subscribes by path. Delete removes the watchers selected in this list if there are
		/// any, otherwise the watcher on the current object ID.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button == toolBarButton_Add)
			{
				_gci.ClientInstance.SubscribeWatcher(_currentPathSelection, VaultWatcherType.EmailWatcher);
			}
			else if(e.Button == toolBarButton_Delete)
			{
				if(listView_EmailWatchers.SelectedItems.Count >  0)
				{
					Delete_Click(sender, e);
				}
				else
				{
					_gci.ClientInstance.UnsubscribeWatcher(CurrentObjidSelection, VaultWatcherType.EmailWatcher);
				}
			}
			// Self-assignment re-runs the setter so the buttons reflect the new subscription
			// state.
			CurrentObjidSelection = CurrentObjidSelection;

			// Repopulate email watchers
			LoadWatchers(_gci.ClientInstance.SubscribedWatchers);
		}
		
		/// <summary>
		/// The list is cleared first, so a null array leaves it empty. Each item's Tag holds its
		/// watcher, which Delete_Click and the double-click handler read back.
		/// </summary>
		private void LoadWatchers(VaultWatcher[] watchers)
		{
			listView_EmailWatchers.Items.Clear();

			if(watchers == null)
			{
				return;
			}

			ArrayList lvItems = new ArrayList();

			foreach(VaultWatcher watcher in watchers)
			{
				ListViewItem newItem = new ListViewItem(watcher.FullPath);
				newItem.Tag = watcher;
				lvItems.Add(newItem);
			}

			listView_EmailWatchers.Items.AddRange((ListViewItem[])lvItems.ToArray(typeof(ListViewItem)));

			// Items are sorted ascending by their text, the watched path.
			listView_EmailWatchers.Sorting = SortOrder.Ascending;
			listView_EmailWatchers.Sort();
		}

		private void textBox_EmailAddress_TextChanged(object sender, System.EventArgs e)
		{
			HasEmailAddress();
		}

		/// <summary>
		/// Order matters: the server is updated, then the local copy, then the watchers are
		/// refetched before the list and buttons are rebuilt.
		/// </summary>
		private void button_ChangeAddress_Click(object sender, System.EventArgs e)
		{
			// Set the user email options
			_gci.ClientInstance.Connection.SetUserEmailOptions(textBox_EmailAddress.Text, false);

			// Update our copy of the email address for this connection
			_gci.ClientInstance.EmailAddress = textBox_EmailAddress.Text;

			// Refresh the client instance's copy of the watchers
			_gci.ClientInstance.RefreshWatchers();

			LoadWatchers(_gci.ClientInstance.SubscribedWatchers);

			// Refresh any labels that need an updated "subscribed" image
			CurrentObjidSelection = CurrentObjidSelection;

			// Verify current state
			HasEmailAddress();

			// Update our controls based on current selection
			UpdateSelectedFolder();
			// Runs after the folder update, so the file list's state and message win.
			UpdateSelectedFile();
		}

		// view/delete email notifications for this address

		private void Delete_Click(object sender, System.EventArgs e)
		{
			// Create a list of watcher IDs
			ArrayList watcherIDList = new ArrayList();

			// Watcher IDs are collected from the selected items' Tags before any unsubscribe call.
			foreach(ListViewItem lvItem in listView_EmailWatchers.SelectedItems)
			{
				watcherIDList.Add(((VaultWatcher)lvItem.Tag).ID);
			}

			// Loop through and delete all email watchers
			foreach(long watcherID in watcherIDList)
			{
				// This goes to the connection directly rather than the client instance, so
				// SubscribedWatchers is stale until RefreshWatchers.
				_gci.ClientInstance.Connection.UnsubscribeWatcher(watcherID, VaultWatcherType.EmailWatcher);
			}

			// Refresh the client instance's copy of the watchers
			_gci.ClientInstance.RefreshWatchers();

			// Repopulate email watchers
			LoadWatchers(_gci.ClientInstance.SubscribedWatchers);

			// Refresh any labels that need an updated "subscribed" image
			CurrentObjidSelection = CurrentObjidSelection;
		}

		/// <summary>
		/// With several items selected, only the first one sets the path and ID.
		/// </summary>
		private void listView_EmailWatchers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Update the watcher toolbar temporarily
			if(listView_EmailWatchers.SelectedItems.Count >= 1)
			{
				VaultWatcher watcher = (VaultWatcher)listView_EmailWatchers.SelectedItems[0].Tag;
				CurrentPathSelection = watcher.FullPath;
				CurrentObjidSelection = watcher.ID;
			}
		}

		private void listView_EmailWatchers_DoubleClick(object sender, System.EventArgs e)
		{
			// Find the currently selected watcher
			ListViewItem lvItem = listView_EmailWatchers.SelectedItems[0];

			if(lvItem != null)
			{
				VaultWatcher watcher = (VaultWatcher)lvItem.Tag;

				// Try searching for it as a file
				VaultClientFile clientFile = null;
				// A file match is tried first, and the return skips the folder search; a folder is
				// tried only when no file has that path.
				clientFile = _gci.ClientInstance.TreeCache.Repository.Root.FindFileRecursive( watcher.FullPath ) as VaultClientFile;

				if(clientFile != null)
				{
					_gci.FindFileInRepositoryExplorers(clientFile);
					return;
				}

				// Try searching for it as a folder
				VaultClientFolder clientFolder = null;
				clientFolder = _gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( watcher.FullPath ) as VaultClientFolder;

				if(clientFolder != null)
				{
					_gci.FindFolderInRepositoryExplorers(clientFolder);
				}
			}
		}

		private void listView_EmailWatchers_KeyUp(object sender, System.Windows.Forms.KeyEventArgs arg)
		{
			Keys key = arg.KeyCode;
			switch(key)
			{
				case Keys.Delete:
					// Only a bare Delete key deletes; any modifier held leaves the list untouched.
					if( arg.Alt || arg.Control || arg.Shift ) break;
					Delete_Click(sender, arg);
					break;
			}
		}

		private void HandleEvent(BusyStateChangedEvent e)
		{
			if (this.IsDisposed) return;

			if(e.Busy)
			{
				// The whole control, children included, is disabled while the client is busy.
				this.Enabled = false;
			}
			else
			{
				this.Enabled = true;
			}
		}

		public void HandleEvent(ConnectionStateChangedEvent e)
		{
			if (this.IsDisposed) return;

			SimpleLogger.Log.WriteLine("emailview", "Connection state changed from {0} to {1}", e.OldState.ToString(), e.NewState.ToString());

			switch(e.NewState)
			{
				case ConnectionStateType.Connected:
				case ConnectionStateType.LoggedIn:
				{
					// Only the address box and the panel are re-enabled here; Add and Delete wait
					// for the next selection update.
					textBox_EmailAddress.Enabled = true;
					this.Enabled = true;
				}
					break;

				// Every state other than Connected and LoggedIn disables the panel and clears it, including
				// states added later.
				case ConnectionStateType.Disconnected:	// Fallthrough
				case ConnectionStateType.AttemptingConnect:	// Fallthrough
				default:
				{
					this.Enabled = false;
					textBox_EmailAddress.Enabled = false;
					// Clear runs before the message is set, so the final text is the disconnected
					// notice.
					Clear();
					textBox1.Text = "You are not connected to a server";
					break;
				}
			}
		}

		private void HandleEvent(ActiveRepositoryChangedEvent e)
		{
			if (this.IsDisposed) return;

			SimpleLogger.Log.WriteLine("emailview", "Active repository changed to {0}", e.RepositoryName);

			// The old repository's watchers and address disappear, and bFirstCheck is reset for
			// the next check.
			Clear();
		}

		private void Clear()
		{
			// Emptying the box raises TextChanged, so HasEmailAddress runs here before bFirstCheck
			// is reset.
			textBox_EmailAddress.Text = "";
			bFirstCheck = true;

			toolBarButton_Add.Enabled = false;
			toolBarButton_Delete.Enabled = false;

			listView_EmailWatchers.Items.Clear();
		}

		/// <summary>
		/// True until HasEmailAddress has copied the stored address into the box.
		/// </summary>
		private bool bFirstCheck = true;
	}
}
