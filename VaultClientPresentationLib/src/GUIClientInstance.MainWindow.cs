using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Members of the client instance the GUI client's main window (VaultGUIClient's FormMain)
	/// uses: its title, its menus' enabled state and its About box.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// The commit mode a new main window starts with, before the client reports its own
		/// (CommitModeChangedEvent): that of a new client instance (ClientInstance.CommitMode 0).
		/// </summary>
		public static readonly CommitModeType DefaultCommitMode = CommitModeType.Automatic;

		/// <summary>
		/// Puts the client in the commit mode the UseChangeSets option asks for (Manual: changes
		/// wait in the pending change set), telling the listeners when it changes.
		/// </summary>
		private void ApplyCommitMode()
		{
			CommitModeType oldMode = CommitMode;
			_clientInstance.CommitMode = (int)(_clientInstance.UserOptions.GetBool(OptionKeys.UseChangeSets) ? CommitModeType.Manual : CommitModeType.Automatic);
			if (CommitMode != oldMode)
			{
				FireEvent(new CommitModeChangedEvent(oldMode, CommitMode));
			}
		}

		/// <summary>
		/// The server address as the user typed it when connecting (shown in the main window's
		/// title); null before the first connection. Set by callers that connect on their own
		/// (the IDE package binds the server it logged into).
		/// </summary>
		public string ExactServerString
		{
			get { return _exactServerString; }
			set { _exactServerString = value; }
		}

		/// <summary>
		/// Shows and enables each menu item of items whose Tag is a VaultGUIClientCommand as the
		/// menu state allows for selection (MenuState); other items are left alone.
		/// </summary>
		public void AreCommandsEnabled(Menu.MenuItemCollection items, RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			MenuState.SetSelection(this, selection);
			foreach (MenuItem item in items)
			{
				if (item.Tag is VaultGUIClientCommand)
				{
					VaultGUIClientCommand cmd = (VaultGUIClientCommand)item.Tag;
					item.Visible = MenuState.IsCommandVisible(cmd);
					item.Enabled = MenuState.IsCommandEnabled(cmd);
				}
			}
		}

		/// <summary>
		/// Stops the operation the worker thread (ControllingThread) is running; nothing happens
		/// when it runs none.
		/// </summary>
		public void Abort()
		{
			if (_controllingThread != null)
			{
				_controllingThread.AbortCurrentCommand();
			}
		}

		/// <summary>
		/// The About box: the product's name and the program's version, over the dialog owner.
		/// </summary>
		public void About()
		{
			ShowMessageBox(Brander.CompanyWithProductName + "\n" + Application.ProductVersion,
				"About " + Brander.CompanyWithProductName);
		}
	}
}
