/*
 * Names the commands that GUI client threads exchange, as one enum of implicitly numbered values,
 * and a struct that bundles the inputs for a combined undo of checkouts and change set items. The
 * values count up from zero in declaration order, so Init is 0. Adding or reordering a member
 * changes the number of every member after it, which matters wherever these values are stored or
 * compared as integers.
 */
using System.Collections;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;
using VaultClientUILib;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
// GUI Client Thread Command types
public enum GUIClientThreadCommandType
{
	/// <summary>
	/// Init is 0, the enum's default, so a command field that was never set reads as Init.
	/// </summary>
	Init,
	ConnectToServer,
	DisconnectFromServer,
	ChooseRepository,
	GetUserList,
	AddFiles,
	AddFilesFolders,
	DetectFiles,
	CreateFolder,
	Delete,
	Rename,
	Properties,
	SetWorkingFolder,
	Label,
	Move,
	View,
	Edit,
	Refresh,
	LocalRefresh,
	GetLatestVersion,
	CheckOut,
	CheckInRepositoryExplorer,
	CommitChangeSetView,
	CommitAll,
	CommitChangeSetViewWithWorkItems,
	CommitAllWithWorkItems,
	ShelveChangeSetView,
	ShelveAll,
	FindShelveset,
	Unshelve,
	UndoCheckOut,
	Merge,
	MergeFromCSV,
	ResolveMergeStatusFromCSV,
	ResolveNamespaceConflictFromCSV,
	Share,
	Branch,
	MergeBranches,
	History,
	HistoryBegin,
	HistoryFetchRows,
	HistoryEnd,
	VersionHistory,
	VersionHistoryBegin,
	VersionHistoryFetchRows,
	VersionHistoryEnd,
	GetHistoricalVersion,
	CheckOutHistorical,
	DiffHistorical,
	ViewHistorical,
	HistoryFavoriteQuery,
	VersionHistoryFavoriteQuery,
	AddHistoryFavorite,
	ModifyHistoryFavorite,
	EditHistoryFavorites,
	DeleteHistoryFavorite,
	HistoryPin,
	Cloak,
	UnCloak,
	FindInFiles,
	FolderChangesArchive,
	Diff,
	Blame,
	DiffFromCSV,
	Options,
	ChangePassword,
	ViewTechSupport,
	Abort,
	Shutdown,
	Exit,
	UndoChangeSetItem,
	UndoCheckOutAndUndoChangeSetItem,
	CreateConnectedStateStatusBarPanel,
	CreateUsernameStatusBarPanel,
	CreateSecurityStatusBarPanel,
	CreateRepositoryExplorer,
	CreateChangeSetView,
	CreateMessagesView,
	CreateStatusSearchView,
	DoStatusSearchScan,
	DoRepositorySearch,
	ReDoRepositorySearch,
	DoRepositorySearchScan,
	GetFromStatusSearchPane,
	CheckOutFromStatusSearchPane,
	InitStatusSearchWithCheckoutStatus,
	DeleteFromStatusSearchPane,
	CheckinFromStatusSearchPane,
	UndoCheckOutforFileArray,
	PinFromStatusSearchPane,
	UnpinFromStatusSearchPane,
	FullConnectProcess,
	UpdateBugTracking,
	ExploreWorkingFolder,
	ResolveMergeStatus,
	Pin,
	UnPin,
	Snapshot,
	CreateEmailView,
	CreateNotificationsView,
	ShowBugs,
	ResolveUnknowns,
	AutoRefresh,
	AddThisFile,
	AddThisFolder,
	ShowLabels,
	GetLabelItem,
	DiffLabelItem,
	DiffTwoLabelItems,
	LineHistory,
	DiffTwoHistoricalItems,
	ShareHistorical,
	ShareLabelItem,
	BranchHistorical,
	BranchLabelItem,
	DeleteGhostFolder,
	DeleteGhostFile,
	/// <summary>
	/// The commands the main window's own thread (VaultGUIClient's FormMain) posts and dispatches.
	/// </summary>
	InitClientThread,
	/// <summary>
	/// The main-window commands follow DeleteGhostFile, so their numbers depend on every member
	/// above them.
	/// </summary>
	JoinThread,
	FormActivate,
	Connect,
	AutomaticConnect,
	Disconnect,
	ChangeRepository,
	CheckIn,
	Commit,
	Shelve,
	ViewShelvedChanges,
	StatusSearchQuery,
	TechSupport
};

/// <summary>
/// Holds both inputs of a combined undo as a value type; copying the struct copies the two
/// references, not the array or the list they point to.
/// </summary>
public struct GUIClientThreadCommand_UndoCheckOutAndChangeSetItem
{
	public VaultClientFile[] arUndoCheckOuts;
	/// <summary>
	/// ArrayList stores object, so the type of the change set items in it is not checked at compile
	/// time.
	/// </summary>
	public ArrayList alChangeSetItems;
}
}
