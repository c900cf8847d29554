using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The notifications pane: the items of the active repository the user watches (the server's
	/// watchers, ClientInstance.SubscribedWatchers), one row each with the kind of watch. It is
	/// reread when the active repository changes and emptied on disconnecting; its context menu
	/// stops watching the selected items.
	/// </summary>
	public class NotificationsView : UserControl
	{
		private const string SETTINGTABLE_ENTRY = "NotificationsView";

		protected GUIClientInstance _gci;
		private bool _bFollowBusyState;
		private ListView _listWatchers = new ListView();
		private ColumnHeader _columnItem = new ColumnHeader();
		private ColumnHeader _columnType = new ColumnHeader();
		private ContextMenu _contextMenu = new ContextMenu();

		/// <summary>
		/// The pane of gci's watchers; it shows gci's busy state itself.
		/// </summary>
		public NotificationsView(GUIClientInstance gci) : this(gci, true)
		{
		}

		/// <summary>
		/// The pane of gci's watchers. With bFollowBusyState the pane shows a wait cursor and
		/// refuses input while gci is busy; without it the host does that.
		/// </summary>
		public NotificationsView(GUIClientInstance gci, bool bFollowBusyState)
		{
			_gci = gci;
			_bFollowBusyState = bFollowBusyState;

			_columnItem.Text = "Item";
			_columnItem.Width = 400;
			_columnType.Text = "Notification";
			_columnType.Width = 120;
			_listWatchers.Columns.AddRange(new ColumnHeader[] { _columnItem, _columnType });
			_listWatchers.View = View.Details;
			_listWatchers.FullRowSelect = true;
			_listWatchers.HideSelection = false;
			_listWatchers.Dock = DockStyle.Fill;
			_listWatchers.ContextMenu = _contextMenu;
			_contextMenu.Popup += new EventHandler(contextMenu_Popup);
			Controls.Add(_listWatchers);

			_gci.EventEngine.addListener(this, typeof(ActiveRepositoryChangedEvent));
			_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
			if (_bFollowBusyState)
			{
				_gci.EventEngine.addListener(this, typeof(BusyStateChangedEvent));
			}
		}

		#region settings

		/// <summary>
		/// The column widths, as a SettingTable string.
		/// </summary>
		public string GetSettingString()
		{
			SettingTable table = new SettingTable();
			table.SetInt(SETTINGTABLE_ENTRY, "ItemWidth", _columnItem.Width);
			table.SetInt(SETTINGTABLE_ENTRY, "TypeWidth", _columnType.Width);
			return table.GetSettingString();
		}

		/// <summary>
		/// Restores the column widths saved by GetSettingString.
		/// </summary>
		public void SetSettingString(string settingString)
		{
			SettingTable table = new SettingTable(settingString);
			_columnItem.Width = table.GetInt(SETTINGTABLE_ENTRY, "ItemWidth");
			_columnType.Width = table.GetInt(SETTINGTABLE_ENTRY, "TypeWidth");
		}

		#endregion

		#region watchers

		/// <summary>
		/// Rereads the watchers from the server and lists them; empty without an active repository.
		/// </summary>
		private void Reload()
		{
			_listWatchers.Items.Clear();
			ClientInstance ci = _gci.ClientInstance;
			if (ci == null || (ci.ConnectionStateType != ConnectionStateType.Connected && ci.ConnectionStateType != ConnectionStateType.LoggedIn) || !ci.HasActiveRepository)
			{
				return;
			}
			ci.RefreshWatchers();
			foreach (VaultWatcher watcher in ci.SubscribedWatchers)
			{
				ListViewItem item = new ListViewItem(new string[] { watcher.FullPath, watcher.WatcherType.ToString() });
				item.Tag = watcher;
				_listWatchers.Items.Add(item);
			}
		}

		private void contextMenu_Popup(object sender, EventArgs e)
		{
			_contextMenu.MenuItems.Clear();
			MenuItem item = new MenuItem("&Stop Watching", new EventHandler(contextMenu_StopWatching));
			item.Enabled = (_listWatchers.SelectedItems.Count > 0);
			_contextMenu.MenuItems.Add(item);
			_contextMenu.MenuItems.Add(new MenuItem("&Refresh", new EventHandler(contextMenu_Refresh)));
		}

		private void contextMenu_StopWatching(object sender, EventArgs e)
		{
			try
			{
				foreach (ListViewItem item in _listWatchers.SelectedItems)
				{
					VaultWatcher watcher = (VaultWatcher)item.Tag;
					_gci.ClientInstance.UnsubscribeWatcher(watcher.ID, watcher.WatcherType);
				}
				Reload();
			}
			catch (Exception ex)
			{
				_gci.EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Error, ex.Message));
			}
		}

		private void contextMenu_Refresh(object sender, EventArgs e)
		{
			try
			{
				Reload();
			}
			catch (Exception ex)
			{
				_gci.EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Error, ex.Message));
			}
		}

		#endregion

		#region inbound events

		private void HandleEvent(ActiveRepositoryChangedEvent e)
		{
			Reload();
		}

		private void HandleEvent(ConnectionStateChangedEvent e)
		{
			if (e.NewState != ConnectionStateType.Connected && e.NewState != ConnectionStateType.LoggedIn)
			{
				_listWatchers.Items.Clear();
			}
		}

		private void HandleEvent(BusyStateChangedEvent e)
		{
			Cursor = e.Busy ? Cursors.WaitCursor : Cursors.Default;
			Enabled = !e.Busy;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && _gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.removeListener(this, typeof(ActiveRepositoryChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(ConnectionStateChangedEvent));
				_gci.EventEngine.removeListener(this, typeof(BusyStateChangedEvent));
				_gci = null;
			}
			base.Dispose(disposing);
		}
	}
}
