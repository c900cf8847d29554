using System;
using System.Collections;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The view listing the repository's files found by status (checked out, edited, missing, pinned,
	/// ...) or by name. The client thread runs the search (Search) with the view's Settings, or with
	/// NOSEARCH to clear it.
	/// </summary>
	public class StatusSearchView : UserControl
	{
		/// <summary>
		/// The view's columns, in their display order: item, details, repository path, user (filled
		/// with the item's type), date, status.
		/// </summary>
		[Flags]
		public enum StatusSearchColumnFlags
		{
			Item = 1,
			Details = 2,
			User = 4,
			RepositoryPath = 8,
			Date = 16,
			Status = 32,
			All = 63
		}

		/// <summary>Settings that search for nothing: the list is cleared.</summary>
		public static readonly StatusSearchSettings NOSEARCH = new StatusSearchSettings(StatusSearchType.DONTSEARCH);

		private const string SETTING_SEARCHTYPE = "StatusSearchType";
		private const string SETTING_USER = "StatusSearchUser";
		private const string SETTING_FILENAME = "StatusSearchFilename";
		private const string SETTING_FOLDER = "StatusSearchFolder";
		private const string SETTING_RECURSIVE = "StatusSearchRecursive";
		private const string SETTING_COLUMNS = "StatusSearchColumns";
		private const string SETTING_BACKGROUND = "StatusSearchBackgroundUpdates";

		private GUIClientInstance _gci;
		private ListView _listView;
		private ComboBox _comboSearchType;
		private TextBox _textSearchFor;
		private StatusSearchSettings _settings = new StatusSearchSettings();
		private StatusSearchColumnFlags _visibleColumns = StatusSearchColumnFlags.All;
		private bool _bPerformBackgroundUpdates = false;
		private MainTabPages _currentTabPage = MainTabPages.NotSet;
		private ArrayList _alItems = new ArrayList();

		/// <summary>Raised when a search brought rows into the view.</summary>
		public event EventHandler NewStatusSearchItem;

		public StatusSearchView(GUIClientInstance gci)
		{
			_gci = gci;
			_listView = new ListView();
			_listView.View = View.Details;
			_listView.FullRowSelect = true;
			_listView.Dock = DockStyle.Fill;
			Controls.Add(_listView);
			LoadSettings();
			SetColumns();

			// The search offered: a StatusSearchType choice, the user (Checked Out By; empty for
			// all users) or part of the file name, * and ? as wildcards (Filename Search), and the button that runs it.
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Top;
			panel.AutoSize = true;
			Label label = new Label();
			label.Text = "Search by:";
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			_comboSearchType = new ComboBox();
			_comboSearchType.DropDownStyle = ComboBoxStyle.DropDownList;
			_comboSearchType.Width = 150;
			_comboSearchType.Items.AddRange(new object[] { StatusSearchType.CHECKOUTBY, StatusSearchType.ANY, StatusSearchType.EDITED,
				StatusSearchType.MERGED, StatusSearchType.MISSING, StatusSearchType.MORERECENT, StatusSearchType.NEEDSMERGE, StatusSearchType.OLD,
				StatusSearchType.RENEGADE, StatusSearchType.UNKNOWN, StatusSearchType.FILENAME, StatusSearchType.PINNEDFILES, StatusSearchType.UNPINNEDFILES });
			_comboSearchType.SelectedIndex = Math.Max(0, _comboSearchType.Items.IndexOf(_settings.SearchType));
			_textSearchFor = new TextBox();
			_textSearchFor.Width = 150;
			_textSearchFor.Text = (_settings.SearchType == StatusSearchType.FILENAME) ? _settings.Filename
				: (_settings.CheckOutUser != StatusSearchType.ALLUSERS) ? _settings.CheckOutUser : string.Empty;
			Button buttonSearch = new Button();
			buttonSearch.Text = "Search";
			buttonSearch.Click += new EventHandler(buttonSearch_Click);
			panel.Controls.AddRange(new Control[] { label, _comboSearchType, _textSearchFor, buttonSearch });
			Controls.Add(panel);
		}

		/// <summary>Takes the search chosen above the list as the view's Settings and runs it.</summary>
		private void buttonSearch_Click(object sender, EventArgs e)
		{
			StatusSearchSettings settings = new StatusSearchSettings((string)_comboSearchType.SelectedItem);
			settings.FolderPath = _settings.FolderPath;
			settings.Recursive = _settings.Recursive;
			string strText = _textSearchFor.Text.Trim();
			settings.CheckOutUser = (strText.Length > 0) ? strText : StatusSearchType.ALLUSERS;
			settings.Filename = strText;
			Settings = settings;
			Search(settings);
		}

		/// <summary>What the next search looks for.</summary>
		public StatusSearchSettings Settings
		{
			get { return _settings; }
			set { _settings = (value != null) ? value : new StatusSearchSettings(); }
		}

		/// <summary>The columns shown.</summary>
		public StatusSearchColumnFlags VisibleColumns
		{
			get { return _visibleColumns; }
			set { _visibleColumns = value; SetColumns(); }
		}

		/// <summary>True when the search runs again while its tab is not shown.</summary>
		public bool PerformBackgroundUpdates
		{
			get { return _bPerformBackgroundUpdates; }
			set { _bPerformBackgroundUpdates = value; }
		}

		/// <summary>The main window's tab now shown.</summary>
		public MainTabPages CurrentTabPage
		{
			get { return _currentTabPage; }
			set { _currentTabPage = value; }
		}

		/// <summary>The rows found by the last search.</summary>
		public StatusSearchViewItem[] Items
		{
			get { return (StatusSearchViewItem[])_alItems.ToArray(typeof(StatusSearchViewItem)); }
		}

		/// <summary>True when column is among visibleColumns.</summary>
		public static bool TestVisibleColumn(StatusSearchColumnFlags visibleColumns, StatusSearchColumnFlags column)
		{
			return (visibleColumns & column) == column;
		}

		/// <summary>
		/// Rebuilds the columns from VisibleColumns and shows the rows again.
		/// </summary>
		public void SetColumns()
		{
			_listView.BeginUpdate();
			try
			{
				_listView.Columns.Clear();
				AddColumn(StatusSearchColumnFlags.Item, "Item", 200);
				AddColumn(StatusSearchColumnFlags.Details, "Details", 150);
				AddColumn(StatusSearchColumnFlags.RepositoryPath, "Repository Path", 250);
				AddColumn(StatusSearchColumnFlags.User, "Type", 100);
				AddColumn(StatusSearchColumnFlags.Date, "Date", 130);
				AddColumn(StatusSearchColumnFlags.Status, "Status", 100);
				_listView.Items.Clear();
				foreach (StatusSearchViewItem item in _alItems)
				{
					_listView.Items.Add(item.MakeListViewItem(_visibleColumns));
				}
			}
			finally
			{
				_listView.EndUpdate();
			}
		}

		private void AddColumn(StatusSearchColumnFlags column, string strText, int nWidth)
		{
			if (TestVisibleColumn(_visibleColumns, column))
			{
				_listView.Columns.Add(strText, nWidth, HorizontalAlignment.Left);
			}
		}

		/// <summary>
		/// Runs the search of settings (NOSEARCH clears the view) and shows its rows; callable from
		/// the client thread.
		/// </summary>
		public void Search(StatusSearchSettings settings)
		{
			ArrayList found = FindItems(_gci != null ? _gci.ClientInstance : null, settings);
			if (InvokeRequired)
			{
				Invoke(new ShowItemsDelegate(ShowItems), new object[] { found });
			}
			else
			{
				ShowItems(found);
			}
		}

		private delegate void ShowItemsDelegate(ArrayList items);

		private void ShowItems(ArrayList items)
		{
			_alItems = items;
			SetColumns();
			if (items.Count > 0 && NewStatusSearchItem != null)
			{
				NewStatusSearchItem(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The rows (StatusSearchViewItem) for the files of the searched folder that match settings;
		/// empty for DONTSEARCH, without a repository, or when the folder is not in the tree.
		/// </summary>
		public static ArrayList FindItems(ClientInstance ci, StatusSearchSettings settings)
		{
			ArrayList found = new ArrayList();
			if (ci == null || settings == null || settings.SearchType == StatusSearchType.DONTSEARCH || ci.TreeCache == null)
			{
				return found;
			}
			VaultClientFolder folder = ci.TreeCache.Repository.Root.FindFolderRecursive(settings.FolderPath);
			if (folder != null)
			{
				FindItems(ci, settings, folder, found);
			}
			return found;
		}

		private static void FindItems(ClientInstance ci, StatusSearchSettings settings, VaultClientFolder folder, ArrayList found)
		{
			WorkingFolder wf = ci.GetWorkingFolder(folder);
			foreach (VaultClientFile file in folder.Files)
			{
				string strLocalPath = (wf != null) ? wf.GetWorkingFilename(file) : file.Name;
				string strStatus = (wf != null) ? RepositoryExplorer.GetWorkingFolderFileStatusAsString(wf.GetStatus(file)) : string.Empty;
				switch (settings.SearchType)
				{
					case StatusSearchType.CHECKOUTBY:
						VaultClientCheckOutItem co = ci.TreeCache.CheckOuts.FindByID(file.ID);
						if (co != null && co.CheckOutUsers != null)
						{
							foreach (VaultClientCheckOutUser user in co.CheckOutUsers)
							{
								if (settings.CheckOutUser == StatusSearchType.ALLUSERS || string.Compare(user.Name, settings.CheckOutUser, true) == 0)
								{
									string strLock = (user.LockType == VaultClientFile.NON_EXCLUSIVE_LOCK) ? "Checked Out" : "Checked Out (Exclusive)";
									found.Add(new StatusSearchViewItem(file, strLocalPath, user.Hostname + " " + user.LocalPath, strLock, user.Name));
								}
							}
						}
						break;
					case StatusSearchType.ANY:
						if (strStatus.Length > 0)
						{
							found.Add(new StatusSearchViewItem(file, strLocalPath, string.Empty, StatusSearchType.ANY, strStatus));
						}
						break;
					case StatusSearchType.FILENAME:
						if (settings.Filename != null && System.Text.RegularExpressions.Regex.IsMatch(file.Name, new Wildcard(settings.Filename).ToRegex(false), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
						{
							found.Add(new StatusSearchViewItem(file, strLocalPath, string.Empty, StatusSearchType.FILENAME, strStatus));
						}
						break;
					case StatusSearchType.PINNEDFILES:
					case StatusSearchType.UNPINNEDFILES:
						if (file.IsPinned == (settings.SearchType == StatusSearchType.PINNEDFILES))
						{
							found.Add(new StatusSearchViewItem(file, strLocalPath, string.Empty, settings.SearchType, strStatus));
						}
						break;
					default:
						if (strStatus == settings.SearchType)
						{
							found.Add(new StatusSearchViewItem(file, strLocalPath, string.Empty, settings.SearchType, strStatus));
						}
						break;
				}
			}
			if (settings.Recursive)
			{
				foreach (VaultClientFolder sub in folder.Folders)
				{
					FindItems(ci, settings, sub, found);
				}
			}
		}

		private void LoadSettings()
		{
			string strType = LocalSettings.GetString(SETTING_SEARCHTYPE);
			if (strType != null && strType.Length > 0)
			{
				_settings.SearchType = strType;
				_settings.CheckOutUser = LocalSettings.GetString(SETTING_USER);
				_settings.Filename = LocalSettings.GetString(SETTING_FILENAME);
				_settings.FolderPath = LocalSettings.GetString(SETTING_FOLDER);
				_settings.Recursive = LocalSettings.GetBool(SETTING_RECURSIVE);
			}
			int nColumns = LocalSettings.GetInt(SETTING_COLUMNS);
			if (nColumns > 0)
			{
				_visibleColumns = (StatusSearchColumnFlags)nColumns & StatusSearchColumnFlags.All;
			}
			_bPerformBackgroundUpdates = LocalSettings.GetBool(SETTING_BACKGROUND);
		}

		/// <summary>
		/// Keeps the search, the columns and the background choice on this machine for the next start.
		/// </summary>
		public void SaveSettings()
		{
			LocalSettings.SetString(SETTING_SEARCHTYPE, _settings.SearchType);
			LocalSettings.SetString(SETTING_USER, _settings.CheckOutUser);
			LocalSettings.SetString(SETTING_FILENAME, _settings.Filename);
			LocalSettings.SetString(SETTING_FOLDER, _settings.FolderPath);
			LocalSettings.SetBool(SETTING_RECURSIVE, _settings.Recursive);
			LocalSettings.SetString(SETTING_COLUMNS, ((int)_visibleColumns).ToString());
			LocalSettings.SetBool(SETTING_BACKGROUND, _bPerformBackgroundUpdates);
		}
	}
}
