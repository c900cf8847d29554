using Microsoft.Win32;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for HelpButtonID.
	/// </summary>
#pragma warning disable 1591
	public enum HelpButtonID
	{
		AddEditUsers,
		AddFiles,
		AddSolution,
		AdminLogin,
		Bind,
		BrokenLinks,
		ChangeBindings,
		ChangePassword,
		CheckInCommit,
		CheckOut,
		CheckOutMultiple,
		ChooseRepository,
		ConfirmBinaryFile,
		ConfirmChangeSet,
		Connect,
		CreateFolder,
		Branch,
		Delete,
		DetectFiles,
		Diff,
		DiffDlg,
		Edit,
		EditComment,
		FileProperties,
		FindInFiles,
		FolderChangesArchive,
		FolderDiff,
		FolderProperties,
		FolderRevisions,
		GetLatestVersion,
		HistoryDetail,
		HistoryDiffDialog,
		HistoryRevisions,
		HistoryTop,
		HistoryViewLabels,
		HistoryViewTree,
		HistoryFilter,
		IDEViewRepository,
		LabelDiffDlg,
		LabelFile,
		LabelFolder,
		LineHistory,
		Merge,
		MergeBranches,
		Move,
		Options,
		/// <summary>
		/// The Options_ members are not grouped together: NetworkSettings, EmailSettings and
		/// CacheSettings are declared further down.
		/// </summary>
		Options_CheckIn,
		Options_Shelve,
		Options_History,
		Options_Notifications,
		Options_Integration,
		Options_Integration_Axosoft,
		Options_Integration_DorlaRen,
		Options_Concurrent,
		Options_Diff,
		Options_FileListColumns,
		Options_General,
		Options_LocalFiles,
		Options_ExternalPrograms,
		Options_CommandDialogs,
		Options_Warnings,
		PluginConfiguration,
		Rename,
		ShareFilesFolders,
		UndoCheckOut,
		View,
		HistoryExplorer,
		HistoryFavorites,
		VSSUsers,
		FogBugz,
		FormShowLabels,
		FormLabelPromotion,
		FormLabelPromotionAdd,
		FormLabelPromotionChangeVersion,
		Snapshot,
		ShowLabels,
		Options_NetworkSettings,
		Options_EmailSettings,
		SetWorkingFolder,
		Options_CacheSettings,
		ImportBegin,
		ExportBegin,
		ExportLogin,
		ShowLineHistory,
		BrowseWorkItems,
		Shelve,
		ShelveDetails,
		Unshelve,
		/// <summary>
		/// This is the last member, so any higher value has no name and Enum.IsDefined returns
		/// false for it.
		/// </summary>
		GettingStartedWithVault
	};
#pragma warning restore 1591
}
