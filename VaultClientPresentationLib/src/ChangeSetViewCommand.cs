namespace VaultClientPresentationLib
{
	/// <summary>
	/// The commands of the pending change set view (ChangeSetView.ExecuteCommand); a view made for
	/// an IDE overrides ExecuteCommand to wrap them.
	/// </summary>
	public enum ChangeSetViewCommand
	{
		/// <summary>Diffs the next selected item (working copy against baseline).</summary>
		BrowseSelectedChangeSetItems,
		/// <summary>Diffs the previous selected item (working copy against baseline).</summary>
		BrowseSelectedChangeSetItemsPrevious,
		/// <summary>Diffs the next listed item (working copy against baseline).</summary>
		BrowseVisibleChangeSetItems,
		/// <summary>Commits the selected items.</summary>
		CheckinCommit,
		/// <summary>Commits every listed item.</summary>
		CheckinCommitAll,
		/// <summary>Empties the list until the next refresh.</summary>
		CloseChangeSet,
		/// <summary>Gets the latest version of every listed file, with the options as they are set.</summary>
		GetAll,
		/// <summary>Gets the latest version of every listed file, asking for the options first.</summary>
		GetAllAskOptions,
		/// <summary>Gets the latest version of the selected files, asking for the options first.</summary>
		GetSelectedAskOptions,
		/// <summary>Shows the history of the selected files.</summary>
		HistorySelectedChangeSetItems,
		/// <summary>Shelves every listed item.</summary>
		Shelve,
		/// <summary>Shelves the selected items.</summary>
		ShelveSelected,
		/// <summary>Undoes the selected items (check outs are undone, other changes dropped).</summary>
		UndoCheckInSelectedItems,
		/// <summary>Gets the latest version of every listed file (the IDE also reloads its solution).</summary>
		UpdateSolution,
		/// <summary>Opens the working copies of the selected items in the viewer.</summary>
		ViewChangeSetItems
	}
}
