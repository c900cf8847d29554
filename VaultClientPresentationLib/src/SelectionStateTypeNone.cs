using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The state checked when nothing is selected in the repository explorer (at start, before a
	/// repository is shown): only the commands that need no selection are shown.
	/// </summary>
	public class SelectionStateTypeNone : SelectionStateTypeState
	{
		public SelectionStateTypeNone()
		{
			_states.Add(RepositoryExplorer.SelectionStateType.None);
			VaultGUIClientCommand[] commands = new VaultGUIClientCommand[] {
				VaultGUIClientCommand.ConnectToServer, VaultGUIClientCommand.DisconnectFromServer,
				VaultGUIClientCommand.ChooseRepository, VaultGUIClientCommand.Exit, VaultGUIClientCommand.Refresh,
				VaultGUIClientCommand.ShowBugs, VaultGUIClientCommand.ViewShelvedChanges, VaultGUIClientCommand.Commit,
				VaultGUIClientCommand.MergeBranches, VaultGUIClientCommand.EditHistoryFavorites,
				VaultGUIClientCommand.HistoryFavorites, VaultGUIClientCommand.Options, VaultGUIClientCommand.ChangePassword,
				VaultGUIClientCommand.Abort, VaultGUIClientCommand.HelpContents, VaultGUIClientCommand.HelpSearch,
				VaultGUIClientCommand.HelpVSS, VaultGUIClientCommand.HelpTechSupport, VaultGUIClientCommand.HelpAbout };
			foreach (VaultGUIClientCommand cmd in commands)
			{
				_myAcceptableCommands.Add(cmd);
				_myVisibleCommands.Add(cmd);
			}
		}

		/// <summary>
		/// Every command of this state is shown.
		/// </summary>
		protected override bool PassesVisibilityContextCheck(VaultGUIClientCommand cmd)
		{
			return true;
		}

		/// <summary>
		/// Connect, Exit, Abort, Help and the options (their local pages need no server) are always
		/// enabled; Disconnect, the repository choice and the password need a login, the rest a
		/// login and an active repository.
		/// </summary>
		protected override bool PassesContextCheck(VaultGUIClientCommand cmd)
		{
			return PassesWithoutSelection(cmd);
		}

		/// <summary>
		/// The rule of PassesContextCheck, which the folder state follows for the same commands.
		/// </summary>
		internal static bool PassesWithoutSelection(VaultGUIClientCommand cmd)
		{
			ClientInstance instance = MenuState._gci.ClientInstance;
			switch (cmd)
			{
				case VaultGUIClientCommand.ConnectToServer:
				case VaultGUIClientCommand.Exit:
				case VaultGUIClientCommand.Abort:
				case VaultGUIClientCommand.HelpContents:
				case VaultGUIClientCommand.HelpSearch:
				case VaultGUIClientCommand.HelpVSS:
				case VaultGUIClientCommand.HelpTechSupport:
				case VaultGUIClientCommand.HelpAbout:
				case VaultGUIClientCommand.Options:
					return true;
				case VaultGUIClientCommand.DisconnectFromServer:
				case VaultGUIClientCommand.ChooseRepository:
				case VaultGUIClientCommand.ChangePassword:
					return IsLoggedIn(instance);
			}
			return IsLoggedIn(instance) && instance.HasActiveRepository;
		}

		/// <summary>
		/// True while the client is logged in to a server (the states after a login).
		/// </summary>
		internal static bool IsLoggedIn(ClientInstance instance)
		{
			return instance.ConnectionStateType == ConnectionStateType.LoggedIn
				|| instance.ConnectionStateType == ConnectionStateType.Connected;
		}
	}
}
