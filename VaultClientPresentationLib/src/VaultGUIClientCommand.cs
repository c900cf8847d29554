using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for VaultGUIClientCommand.
	/// </summary>
	public enum VaultGUIClientCommand
	{
		/// <summary>
		/// Implicit values follow declaration order, so reordering changes the integer behind each
		/// command.
		/// </summary>
		ConnectToServer,
		DisconnectFromServer,
		ChooseRepository,
		AddFiles,
		DetectFiles,
		CreateFolder,
		Delete,
		Rename,
		Properties,
		SetWorkingFolder,
		Label,
		Move,
		Exit,
		View,
		Edit,
		SelectAll,
		SelectInvert,
		Refresh,
		ShowLabels,
		ViewShelvedChanges,
		GetLatestVersion,
		CheckOut,
		CheckInRepositoryExplorer,
		CommitChangeSetItemSet,
		CommitAll,
		UndoCheckOut,
		Merge,
		Share,
		Branch,
		Snapshot,
		MergeBranches,
		Search,
		RedoSearch,
		FindInFiles,
		FolderChangesArchive,
		History,
		EditHistoryFavorites,
		HistoryFavoriteQuery,
		HistoryFavorites,
		LineHistory,
		Diff,
		Blame,
		Options,
		ChangePassword,
		/// <summary>
		/// Abort is a plain member like the others; nothing in this enum sets it apart.
		/// </summary>
		Abort,
		HelpContents,
		HelpSearch,
		HelpVSS,
		HelpTechSupport,
		HelpAbout,
		Cloak,
		UnCloak,
		ExploreWorkingFolder,
		ResolveMergeStatus,
		Pin,
		UnPin,
		ShowBugs,
		AddThisFolder,
		AddThisFile,
		DeleteGhostFolder,
		DeleteGhostFile,
		/// <summary>
		/// The main window's Check In (the repository explorer's selection) and Commit (the pending change set).
		/// </summary>
		CheckIn,
		Commit
	};
}
