/*
 * A Windows Forms user control that lists the shelvesets in the active repository, filtered by a
 * creator chosen from a combo box, and lets the user view details, rename, delete or diff the
 * selected one. On Load it localizes the texts and columns, fills the combo with an "all" entry
 * plus the supplied users, selects the matching entry, queries the server and sets the Details
 * button state. _selectedUser drives each query, and each list row's Tag holds its
 * ShelvesetSummary, which the details, rename, delete and diff handlers read back. GCI, VaultUsers
 * and SelectCurrentUser only take effect if they are set before Load, which resolves _currentUser
 * and queries through _gci.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultClientPresentationLib;

namespace VaultClientPresentationLib
{
	public class FindShelvesetControl : System.Windows.Forms.UserControl
	{
		private GroupBox groupBoxFindShelvesets;
		private Label labelCreator;
		private ComboBox comboBoxUsers;
		private Button buttonFind;
		private Label labelResults;
		private SortedListView sortedListView1;
		private Button buttonDetails;
		private ContextMenu contextMenu1;
		private GUIClientInstance _gci;
		/// <summary>
		/// Users offered in the combo box, in the given order after the "all" entry.
		/// </summary>
		private VaultUser[] _users;
		/// <summary>
		/// Creator filter used by QueryShelvesets; null stands for the "all" entry.
		/// </summary>
		private VaultUser _selectedUser;
		/// <summary>
		/// The first entry of _users whose login matches the connection's login, ignoring case;
		/// null if none matches, which keeps rename and delete disabled.
		/// </summary>
		private VaultUser _currentUser;
		/// <summary>
		/// When true, Load replaces _selectedUser with the current user if that user is in _users.
		/// </summary>
		private bool _selectCurrentUser = false;

		private MenuItem menuItemRename;
		private MenuItem menuItemDelete;
		private MenuItem menuItemDetails;
		private MenuItem menuItemDiff;
		private MenuItem menuItemDiffWF;
		private MenuItem menuItemDiffBaseline;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Static, so one resource lookup is shared by all instances; Localize reads every display
		/// string from it by key.
		/// </summary>
		public static System.Resources.ResourceManager Resources = new System.Resources.ResourceManager("VaultClientPresentationLib.Resources.FindShelveset.ControlStrings", Assembly.GetExecutingAssembly());

		public FindShelvesetControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		/// <summary>
		/// Only stores the values; the combo box and list are filled when the control loads.
		/// </summary>
		public FindShelvesetControl(GUIClientInstance gci, VaultUser[] users, VaultUser selectedUser) : this()
		{
			_gci = gci;
			_users = users;
			_selectedUser = selectedUser;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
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
			this.groupBoxFindShelvesets = new System.Windows.Forms.GroupBox();
			this.buttonFind = new System.Windows.Forms.Button();
			this.comboBoxUsers = new System.Windows.Forms.ComboBox();
			this.labelCreator = new System.Windows.Forms.Label();
			this.labelResults = new System.Windows.Forms.Label();
			this.sortedListView1 = new VaultClientUILib.SortedListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItemRename = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.menuItemDetails = new System.Windows.Forms.MenuItem();
			this.menuItemDiff = new System.Windows.Forms.MenuItem();
			this.menuItemDiffWF = new System.Windows.Forms.MenuItem();
			this.menuItemDiffBaseline = new System.Windows.Forms.MenuItem();
			this.buttonDetails = new System.Windows.Forms.Button();
			this.groupBoxFindShelvesets.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxFindShelvesets
			// 
			this.groupBoxFindShelvesets.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.groupBoxFindShelvesets.Controls.Add(this.buttonFind);
			this.groupBoxFindShelvesets.Controls.Add(this.comboBoxUsers);
			this.groupBoxFindShelvesets.Controls.Add(this.labelCreator);
			this.groupBoxFindShelvesets.Location = new System.Drawing.Point(8, 8);
			this.groupBoxFindShelvesets.Name = "groupBoxFindShelvesets";
			this.groupBoxFindShelvesets.Size = new System.Drawing.Size(416, 48);
			this.groupBoxFindShelvesets.TabIndex = 0;
			this.groupBoxFindShelvesets.TabStop = false;
			this.groupBoxFindShelvesets.Text = "groupBox1";
			// 
			// buttonFind
			// 
			this.buttonFind.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.buttonFind.Location = new System.Drawing.Point(318, 14);
			this.buttonFind.Name = "buttonFind";
			this.buttonFind.Size = new System.Drawing.Size(92, 25);
			this.buttonFind.TabIndex = 3;
			this.buttonFind.Text = "button1";
			this.buttonFind.Click += new System.EventHandler(this.buttonFind_Click);
			// 
			// comboBoxUsers
			// 
			this.comboBoxUsers.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUsers.Location = new System.Drawing.Point(60, 16);
			this.comboBoxUsers.Name = "comboBoxUsers";
			this.comboBoxUsers.Size = new System.Drawing.Size(254, 21);
			this.comboBoxUsers.TabIndex = 2;
			this.comboBoxUsers.SelectedIndexChanged += new System.EventHandler(this.comboBoxUsers_SelectedIndexChanged);
			// 
			// labelCreator
			// 
			this.labelCreator.Location = new System.Drawing.Point(8, 16);
			this.labelCreator.Name = "labelCreator";
			this.labelCreator.Size = new System.Drawing.Size(48, 24);
			this.labelCreator.TabIndex = 1;
			this.labelCreator.Text = "label1";
			this.labelCreator.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelResults
			// 
			this.labelResults.Location = new System.Drawing.Point(8, 64);
			this.labelResults.Name = "labelResults";
			this.labelResults.Size = new System.Drawing.Size(56, 16);
			this.labelResults.TabIndex = 4;
			this.labelResults.Text = "label1";
			this.labelResults.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// sortedListView1
			// 
			this.sortedListView1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.sortedListView1.ContextMenu = this.contextMenu1;
			this.sortedListView1.DrawArrows = true;
			this.sortedListView1.FullRowSelect = true;
			this.sortedListView1.HideSelection = false;
			this.sortedListView1.Location = new System.Drawing.Point(8, 88);
			this.sortedListView1.MultiSelect = false;
			this.sortedListView1.Name = "sortedListView1";
			this.sortedListView1.Size = new System.Drawing.Size(416, 112);
			this.sortedListView1.SortColumn = 0;
			this.sortedListView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.sortedListView1.TabIndex = 5;
			this.sortedListView1.View = System.Windows.Forms.View.Details;
			this.sortedListView1.DoubleClick += new System.EventHandler(this.sortedListView1_DoubleClick);
			this.sortedListView1.SelectedIndexChanged += new System.EventHandler(this.sortedListView1_SelectedIndexChanged);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuItemRename,
                                                                                         this.menuItemDelete,
                                                                                         this.menuItemDetails,
                                                                                         this.menuItemDiff});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuItemRename
			// 
			this.menuItemRename.Index = 0;
			this.menuItemRename.Text = "Rename";
			this.menuItemRename.Click += new System.EventHandler(this.menuItemRename_Click);
			// 
			// menuItemDelete
			// 
			this.menuItemDelete.Index = 1;
			this.menuItemDelete.Text = "Delete";
			this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
			// 
			// menuItemDetails
			// 
			this.menuItemDetails.Index = 2;
			this.menuItemDetails.Text = "Details";
			this.menuItemDetails.Click += new System.EventHandler(this.menuItemDetails_Click);
			// 
			// menuItemDiff
			// 
			this.menuItemDiff.Index = 3;
			this.menuItemDiff.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                         this.menuItemDiffWF,
                                                                                         this.menuItemDiffBaseline});
			this.menuItemDiff.Text = "Diff";
			// 
			// menuItemDiffWF
			// 
			this.menuItemDiffWF.Index = 0;
			this.menuItemDiffWF.Text = "Diff against working folder...";
			this.menuItemDiffWF.Click += new System.EventHandler(this.menuItemDiffWF_Click);
			// 
			// menuItemDiffBaseline
			// 
			this.menuItemDiffBaseline.Index = 1;
			this.menuItemDiffBaseline.Text = "Diff against baseline...";
			this.menuItemDiffBaseline.Click += new System.EventHandler(this.menuItemDiffBaseline_Click);
			// 
			// buttonDetails
			// 
			this.buttonDetails.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.buttonDetails.Location = new System.Drawing.Point(8, 208);
			this.buttonDetails.Name = "buttonDetails";
			this.buttonDetails.TabIndex = 6;
			this.buttonDetails.Text = "buttonDetails";
			this.buttonDetails.Click += new System.EventHandler(this.buttonDetails_Click);
			// 
			// FindShelvesetControl
			// 
			this.Controls.Add(this.buttonDetails);
			this.Controls.Add(this.sortedListView1);
			this.Controls.Add(this.labelResults);
			this.Controls.Add(this.groupBoxFindShelvesets);
			this.Name = "FindShelvesetControl";
			this.Size = new System.Drawing.Size(432, 240);
			this.Load += new System.EventHandler(this.FindShelvesetControl_Load);
			this.groupBoxFindShelvesets.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void FindShelvesetControl_Load(object sender, EventArgs e)
		{
			Localize();
			// The "all" entry goes first with a null tag, which UsersComboSelectByTag matches when
			// _selectedUser is null.
			comboBoxUsers.Items.Add(new ComboBoxItem("all", null));
			bool currentUserInList = false;
			if(_users != null)
			{
				string currentUserLogin = _gci.ClientInstance.Connection.UserLogin;
				foreach(VaultUser user in _users)
				{
					comboBoxUsers.Items.Add(new ComboBoxItem(user.Login, user));
					// The currentUserInList flag makes only the first case-insensitive login match
					// count, e.g. "Bob" matching "bob".
					if(!currentUserInList && String.Compare(currentUserLogin, user.Login, true) == 0)
					{
						if(_selectCurrentUser)
						{
							_selectedUser = user;
						}
						_currentUser = user;
						currentUserInList = true;
					}
				}
			}
			// Selecting comes before querying. Setting SelectedIndex raises
			// comboBoxUsers_SelectedIndexChanged, which writes the same user back; if no entry
			// matches, _selectedUser is kept as it was and still filters the query.
			UsersComboSelectByTag();
			QueryShelvesets();
			EnableDisableDetailsButton();
		}

		private void Localize()
		{
			groupBoxFindShelvesets.Text = FindShelvesetControl.Resources.GetString("groupBoxFindShelvesets");
			labelCreator.Text = FindShelvesetControl.Resources.GetString("labelCreator");
			buttonFind.Text = FindShelvesetControl.Resources.GetString("buttonFind");
			labelResults.Text = FindShelvesetControl.Resources.GetString("labelResults");
			buttonDetails.Text = FindShelvesetControl.Resources.GetString("buttonDetails");
			this.menuItemRename.Text = Resources.GetString("ContextMenu_Rename");
			this.menuItemRename.Shortcut = Shortcut.F2;
			this.menuItemDelete.Text = Resources.GetString("ContextMenu_Delete");
			this.menuItemDelete.Shortcut = Shortcut.Del;
			this.menuItemDetails.Text = Resources.GetString("ContextMenu_Details");
			// The columns are added here rather than in the designer, in the same order as the
			// subitems built in QueryShelvesets: name, date, creator, path, comment.
			sortedListView1.Columns.Add(FindShelvesetControl.Resources.GetString("columnHeaderName"), 100, HorizontalAlignment.Left);
			sortedListView1.Columns.Add(FindShelvesetControl.Resources.GetString("columnHeaderDate"), 70, HorizontalAlignment.Left);
			sortedListView1.Columns.Add(FindShelvesetControl.Resources.GetString("columnHeaderCreator"), 70, HorizontalAlignment.Left);
			sortedListView1.Columns.Add(FindShelvesetControl.Resources.GetString("columnHeaderPath"), 200, HorizontalAlignment.Left);
			sortedListView1.Columns.Add(FindShelvesetControl.Resources.GetString("columnHeaderComment"), 200, HorizontalAlignment.Left);
			// Column 1 holds ShelveDate.ToString() text, so it is given the date sort type.
			sortedListView1.SetSortType(1, SortedListView.SortType.Date);
			sortedListView1.SortColumn = 0;
		}

		public VaultUser SelectedUser
		{
			get
			{
				return _selectedUser;
			}
			set
			{
				_selectedUser = value;
			}
		}

		public GUIClientInstance GCI
		{
			set
			{
				_gci = value;
			}
		}

		public VaultUser[] VaultUsers
		{
			set
			{
				_users = value;
			}
		}

		public bool SelectCurrentUser
		{
			set
			{
				_selectCurrentUser = value;
			}
		}

		/// <summary>
		/// Each read asks the server again for the full details of the first selected row; returns
		/// null when nothing is selected.
		/// </summary>
		public ShelvesetDetails SelectedShelveset
		{
			get
			{
				ShelvesetDetails ssResult = null;
				ListView.SelectedListViewItemCollection selectedItems = sortedListView1.SelectedItems;
				if(selectedItems != null && selectedItems.Count > 0)
				{
					ShelvesetSummary ssSummary = (ShelvesetSummary)selectedItems[0].Tag;
					_gci.ClientInstance.Connection.GetShelvesetDetails(ssSummary.CreatorId, _gci.ClientInstance.ActiveRepositoryID, ssSummary.Name, ref ssResult);
				}
				return ssResult;
			}
		}

		public VaultClientUILib.SortedListView ListView
		{
			get
			{
				return sortedListView1;
			}
		}

		/// <summary>
		/// Walks the combo items and selects the first one whose tag matches _selectedUser: a null
		/// tag matches a null user, otherwise CompareTo must return 0. If nothing matches, the
		/// selection is left unchanged.
		/// </summary>
		private void UsersComboSelectByTag()
		{
			VaultUser user = null;
			for(int i = 0; i < comboBoxUsers.Items.Count; i++)
			{
				user = (VaultUser)(((ComboBoxItem)comboBoxUsers.Items[i]).Tag);
				if(_selectedUser == null || user == null)
				{
					if(_selectedUser == null && user == null)
					{
						comboBoxUsers.SelectedIndex = i;
						break;
					}
				}
				else
				{
					if(_selectedUser.CompareTo(user) == 0)
					{
						comboBoxUsers.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Clears and refills the list from the server for the current filter, sorts it and updates
		/// the Details button; any exception is shown through _gci instead of being thrown.
		/// </summary>
		private void QueryShelvesets()
		{
			try
			{
				sortedListView1.Items.Clear();
				// Starts as an empty array so the loop has an array to walk if the ref call leaves
				// it unassigned.
				ShelvesetSummary[] ssSummaries = new ShelvesetSummary[0];
				// The "all" entry has no user, so -1 is sent as the creator id.
				int user = _selectedUser != null ? _selectedUser.UserID : -1;
				_gci.ClientInstance.Connection.GetShelvesetList(user, _gci.ClientInstance.ActiveRepositoryID, ref ssSummaries);
				string strippedComment;
				ListViewItem listViewItem;
				foreach(ShelvesetSummary ssSummary in ssSummaries)
				{
					strippedComment = StripCommentNewlines(ssSummary.Comment);
					listViewItem = new ListViewItem(new string[] {ssSummary.Name, ssSummary.ShelveDate.ToString(), ssSummary.CreatorLogin,
                                                                              ssSummary.CommonAncestorPath, strippedComment});
					// The summary kept in Tag is what the selection handlers cast back to
					// ShelvesetSummary.
					listViewItem.Tag = ssSummary;
					sortedListView1.Items.Add(listViewItem);
				}
				sortedListView1.Sort();
				sortedListView1.NotifySelectedIndexChanged();
				EnableDisableDetailsButton();
			}
			catch(Exception err)
			{
				_gci.ShowCommandException(err);
			}
		}

		/// <summary>
		/// Replaces "\r\n" before "\n" so each CRLF pair becomes one space, not two; e.g.
		/// "a\r\nb\nc" becomes "a b c". A lone "\r" is left in place.
		/// </summary>
		string StripCommentNewlines(string comment)
		{
			string strippedComment = comment;
			strippedComment = comment.Replace("\r\n", " ");
			strippedComment = strippedComment.Replace("\n", " ");
			return strippedComment;
		}

		private void EnableDisableDetailsButton()
		{
			// Details is enabled only when exactly one row is selected.
			if(sortedListView1.Items != null && sortedListView1.SelectedItems.Count == 1)
			{
				buttonDetails.Enabled = true;
			}
			else
			{
				buttonDetails.Enabled = false;
			}
		}

		/// <summary>
		/// Fetches full details for the first selected row, deserializes its contents and passes
		/// them with display options to FormShelvesetDetails through a Hashtable. After the modal
		/// dialog closes, the list is queried again. Errors are reported with this control as
		/// owner.
		/// </summary>
		private void ShowDetails()
		{
			try
			{
				ListView.SelectedListViewItemCollection selectedItems = sortedListView1.SelectedItems;
				ShelvesetSummary ssSummary = null;
				if(selectedItems != null && selectedItems.Count > 0)
				{
					ssSummary = (ShelvesetSummary)selectedItems[0].Tag;
				}
				ShelvesetDetails ssDetails = null;
				_gci.ClientInstance.Connection.GetShelvesetDetails(ssSummary.CreatorId, _gci.ClientInstance.ActiveRepositoryID,
					ssSummary.Name, ref ssDetails);
				ChangeSetItemColl changesets = _gci.ClientInstance.DeserializeShelvesetContents(ssDetails);
				bool autoDelete = _gci.ClientInstance.UserOptions.GetBool("UnshelveAutoDelete");
				Hashtable hashtable = new Hashtable();
				hashtable.Add(FormShelvesetDetails.Properties.ShelvesetName, ssDetails.Name);
				hashtable.Add(FormShelvesetDetails.Properties.ShelvesetDate, ssDetails.ShelveDate.ToString());
				hashtable.Add(FormShelvesetDetails.Properties.ShelvesetCreator, ssDetails.CreatorLogin);
				hashtable.Add(FormShelvesetDetails.Properties.Comment, ssDetails.Comment);
				hashtable.Add(FormShelvesetDetails.Properties.ChangeItems, changesets);
				hashtable.Add(FormShelvesetDetails.Properties.Bugs, ssDetails.BugIds);
				hashtable.Add(FormShelvesetDetails.Properties.GuiClientInstance, _gci);
				// The bug table is enabled only when the repository has a non-empty bug URL.
				hashtable.Add(FormShelvesetDetails.Properties.EnableBugTable, !String.IsNullOrEmpty(_gci.ClientInstance.TreeCache.RepositoryOptions.BugURL));
				hashtable.Add(FormShelvesetDetails.Properties.AutoDeletePref, autoDelete);
				// Auto-delete is offered only when the current user created the shelveset.
				hashtable.Add(FormShelvesetDetails.Properties.EnableAutoDelete, (_currentUser != null && _currentUser.UserID == ssDetails.CreatorId));
				hashtable.Add(FormShelvesetDetails.Properties.ShelvesetDetails, ssDetails);
				hashtable.Add(FormShelvesetDetails.Properties.ShelvesetItems, ssDetails.Items);
				hashtable.Add(FormShelvesetDetails.Properties.SsId, ssDetails.ShelvesetId);

				FormShelvesetDetails formShelvesetDetails = new FormShelvesetDetails(hashtable);
				formShelvesetDetails.ShowDialog(this);

				QueryShelvesets();
			}
			catch(Exception err)
			{
				_gci.ShowCommandException(err, this);
			}
		}

		private void buttonDetails_Click(object sender, System.EventArgs e)
		{
			ShowDetails();
		}

		private void comboBoxUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The tag is null for the "all" entry, which clears the creator filter for the next
			// query.
			_selectedUser = (VaultUser)(((ComboBoxItem)comboBoxUsers.SelectedItem).Tag);
		}

		private void buttonFind_Click(object sender, System.EventArgs e)
		{
			QueryShelvesets();
		}

		private void sortedListView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableDisableDetailsButton();
		}

		private void sortedListView1_DoubleClick(object sender, EventArgs e)
		{
			ShowDetails();
		}

		/// <summary>
		/// Displays the selected shelveset details
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDetails_Click(object sender, EventArgs e)
		{
			ShowDetails();
		}

		/// <summary>
		/// If a single shelveset is selected, the shelveset is deleted
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDelete_Click(object sender, EventArgs e)
		{
			// Acts only when exactly one row is selected and the current user created it, the same
			// rules contextMenu1_Popup applies to this item.
			if(sortedListView1.SelectedItems != null && sortedListView1.SelectedItems.Count == 1 && _currentUser != null
				&& ((ShelvesetSummary)sortedListView1.SelectedItems[0].Tag).CreatorId == _currentUser.UserID)
			{
				ListViewItem listItem = sortedListView1.SelectedItems[0];
				ShelvesetSummary ssSummary = (ShelvesetSummary)listItem.Tag;
				DialogResult result = MessageBox.Show(this, "Permanently delete Shelveset:  " + ssSummary.Name + "?",
					"Delete Shelveset?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if(result == DialogResult.Yes)
				{
					_gci.ClientInstance.Connection.DeleteShelveset(_currentUser != null ? _currentUser.UserID : -1, _gci.ClientInstance.ActiveRepositoryID,
						ssSummary.Name);
					// The row is removed locally after the server call, without querying the list
					// again.
					sortedListView1.Items.Remove(listItem);
					EnableDisableDetailsButton();
				}
			}
		}

		/// <summary>
		/// Renames the selected shelveset
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemRename_Click(object sender, EventArgs e)
		{
			if(sortedListView1.SelectedItems != null && sortedListView1.SelectedItems.Count == 1 && _currentUser != null
				&& ((ShelvesetSummary)sortedListView1.SelectedItems[0].Tag).CreatorId == _currentUser.UserID)
			{
				ListViewItem listItem = sortedListView1.SelectedItems[0];
				ShelvesetSummary ssSummary = (ShelvesetSummary)listItem.Tag;
				// The new name is read from formTextInput.Input after the dialog returns OK; any
				// other result does nothing.
				FormTextInput formTextInput = new FormTextInput("Rename Shelveset", 
					"Please provide a new Shelveset name.", true);
				formTextInput.ShowDialog(this);

				if(formTextInput.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					ShelvesetSummary ssSummaryNew = new ShelvesetSummary();
					int errorCode = _gci.ClientInstance.Connection.RenameShelveset(_currentUser != null ? _currentUser.UserID : -1,
						_gci.ClientInstance.ActiveRepositoryID, ssSummary.Name, formTextInput.Input, ref ssSummaryNew);

					// While RenameShelveset returns 1233, the case the prompt describes as a name
					// that already exists, the user is asked again; cancelling returns and leaves
					// the row as it was.
					while(errorCode == 1233)
					{
						FormTextInput newNameInput = new FormTextInput("Rename Shelveset",
							"A Shelveset with that name already exists.  Please provide a new Shelveset name.", true);
						newNameInput.ShowDialog(this);
						if(newNameInput.DialogResult == System.Windows.Forms.DialogResult.OK)
						{
							errorCode = _gci.ClientInstance.Connection.RenameShelveset(_currentUser != null ? _currentUser.UserID : -1,
								_gci.ClientInstance.ActiveRepositoryID, ssSummary.Name, newNameInput.Input, ref ssSummaryNew);
						}
						else
						{
							return;
						}
					}
					// If the server sent back no name, the old row is kept unchanged.
					if(String.IsNullOrEmpty(ssSummaryNew.Name))
					{
						return;
					}
					// The old row is replaced by one built from the returned summary, so the list
					// shows the server's values for the renamed shelveset.
					sortedListView1.Items.Remove(listItem);
					listItem = new ListViewItem(new string[] {ssSummaryNew.Name, ssSummaryNew.ShelveDate.ToString(), ssSummaryNew.CreatorLogin,
                                                                         ssSummaryNew.CommonAncestorPath, ssSummaryNew.Comment});
					listItem.Tag = ssSummaryNew;
					sortedListView1.Items.Add(listItem);
				}
			}
		}

		/// <summary>
		/// Tests for the presence of items in a selection
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void contextMenu1_Popup(object sender, EventArgs e)
		{
			// Details and Diff need exactly one selected row; Rename and Delete also need the
			// current user to be its creator. With no single selection every top-level item is
			// disabled, which also blocks the Diff submenu.
			if(sortedListView1.SelectedItems != null && sortedListView1.SelectedItems.Count == 1)
			{
				menuItemDetails.Enabled = true;
				menuItemDiff.Enabled = true;

				ListViewItem listItem = sortedListView1.SelectedItems[0];
				ShelvesetSummary ssSummary = (ShelvesetSummary)listItem.Tag;
				if(_currentUser != null && ssSummary.CreatorId == _currentUser.UserID)
				{
					menuItemRename.Enabled = true;
					menuItemDelete.Enabled = true;
				}
				else
				{
					menuItemRename.Enabled = false;
					menuItemDelete.Enabled = false;
				}
			}
			else
			{
				foreach(MenuItem item in contextMenu1.MenuItems)
				{
					item.Enabled = false;
				}
			}
		}

		private void menuItemDiffBaseline_Click(object sender, EventArgs e)
		{
			// Reading SelectedShelveset makes a server call and yields null when no row is
			// selected.
			ShelvesetDetails selectedShelveset = this.SelectedShelveset;
			if(selectedShelveset != null)
			{
				_gci.DiffShelvesets(selectedShelveset, null, DiffShelvedAgainstType.Baseline);
			}
		}

		private void menuItemDiffWF_Click(object sender, EventArgs e)
		{
			ShelvesetDetails selectedShelveset = this.SelectedShelveset;
			if(selectedShelveset != null)
			{
				_gci.DiffShelvesets(selectedShelveset, null, DiffShelvedAgainstType.WorkingFolder);
			}
		}

		/// <summary>
		/// Saves the list view's settings as a string that can later be passed back to
		/// SetSettingString.
		/// </summary>
		public string GetSettingString()
		{
			return sortedListView1.GetSettingString();
		}

		public void SetSettingString(string settingString)
		{
			// Applies the saved list view settings, then refreshes so the list is redrawn with
			// them.
			sortedListView1.SetSettingString(settingString);
			sortedListView1.Refresh();
		}
	}
}
