using System.Collections;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The current selection the menus are built for and the states that decide, per command, whether
	/// it is shown and enabled. Set the client instance and the selection, then ask per command.
	/// </summary>
	public class MenuState
	{
		/// <summary>The client instance whose repository the selection belongs to.</summary>
		internal static GUIClientInstance _gci = null;
		/// <summary>The selection the states check.</summary>
		internal static MenuStateSelection _selection = null;

		private static ArrayList _alStates = null;

		private MenuState()
		{
		}

		/// <summary>
		/// Takes the client instance and the explorer's selection for the next checks.
		/// </summary>
		public static void SetSelection(GUIClientInstance gci, RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			_gci = gci;
			_selection = new MenuStateSelection(selection);
		}

		/// <summary>
		/// The state answering for the current selection (files, a folder or nothing), or null.
		/// </summary>
		private static SelectionStateTypeState CurrentState
		{
			get
			{
				if (_gci == null || _selection == null)
				{
					return null;
				}
				if (_alStates == null)
				{
					_alStates = new ArrayList();
					_alStates.Add(new SelectionStateTypeFile());
					_alStates.Add(new SelectionStateTypeFolder());
					_alStates.Add(new SelectionStateTypeNone());
				}
				foreach (SelectionStateTypeState state in _alStates)
				{
					if (state.HandlesState(_selection.SelectionState))
					{
						return state;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Whether cmd is enabled for the current selection; false when no state answers for it.
		/// </summary>
		public static bool IsCommandEnabled(VaultGUIClientCommand cmd)
		{
			SelectionStateTypeState state = CurrentState;
			return state != null && state.IsCommandEnabled(cmd);
		}

		/// <summary>
		/// Whether cmd is shown for the current selection; false when no state answers for it.
		/// </summary>
		public static bool IsCommandVisible(VaultGUIClientCommand cmd)
		{
			SelectionStateTypeState state = CurrentState;
			return state != null && state.IsCommandVisible(cmd);
		}
	}
}
