using VltProtocols;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The actions the history filter dialog can ask for; the values are the ones a history query's
	/// Actions list holds (VltProtocols.VaultWorkingFolderEvent).
	/// </summary>
	public enum HistoryAction
	{
		Add = VaultWorkingFolderEvent.wfeAdd,
		Branch = VaultWorkingFolderEvent.wfeBranchFile,
		BranchNext = 102,
		Checkin = VaultWorkingFolderEvent.wfeCheckIn,
		Delete = VaultWorkingFolderEvent.wfeDelete,
		Label = VaultWorkingFolderEvent.wfeLabel,
		Move = VaultWorkingFolderEvent.wfeMove,
		Obliterate = VaultWorkingFolderEvent.wfeObliterate,
		Pin = VaultWorkingFolderEvent.wfePinUnpin,
		Unpin = VaultLib.VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UNPIN,
		PropertyChange = VaultWorkingFolderEvent.wfePropertyChange,
		Rename = VaultWorkingFolderEvent.wfeRename,
		Rollback = VaultWorkingFolderEvent.wfeRollback,
		Share = VaultWorkingFolderEvent.wfeShareFile,
		ShareCheckout = 103,
		Snapshot = 104,
		Undelete = VaultWorkingFolderEvent.wfeUndelete
	}
}
