using System.Collections;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// One kind of selection in the repository explorer (files, folders) and the rules deciding which
	/// commands its menus show and enable. A command must be in the accepted (or visible) list of the
	/// state and then pass the state's own context check.
	/// </summary>
	public abstract class SelectionStateTypeState
	{
		/// <summary>The selection states this state answers for.</summary>
		protected ArrayList _states = new ArrayList();
		/// <summary>Commands that may be enabled for this state.</summary>
		protected ArrayList _myAcceptableCommands = new ArrayList();
		/// <summary>Commands that may be shown for this state.</summary>
		protected ArrayList _myVisibleCommands = new ArrayList();

		/// <summary>
		/// True when this state answers for the selection state.
		/// </summary>
		public bool HandlesState(RepositoryExplorer.SelectionStateType state)
		{
			return _states.Contains(state);
		}

		/// <summary>
		/// True when cmd is accepted here and passes the check against the current selection.
		/// </summary>
		public bool IsCommandEnabled(VaultGUIClientCommand cmd)
		{
			return _myAcceptableCommands.Contains(cmd) && PassesContextCheck(cmd);
		}

		/// <summary>
		/// True when cmd is shown here and passes the visibility check against the current selection.
		/// </summary>
		public bool IsCommandVisible(VaultGUIClientCommand cmd)
		{
			return _myVisibleCommands.Contains(cmd) && PassesVisibilityContextCheck(cmd);
		}

		/// <summary>
		/// Whether cmd is enabled for the current selection (MenuState).
		/// </summary>
		protected abstract bool PassesContextCheck(VaultGUIClientCommand cmd);

		/// <summary>
		/// Whether cmd is shown for the current selection (MenuState).
		/// </summary>
		protected abstract bool PassesVisibilityContextCheck(VaultGUIClientCommand cmd);
	}
}
