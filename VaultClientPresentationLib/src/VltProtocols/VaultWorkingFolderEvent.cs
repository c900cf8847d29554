using VaultLib;

namespace VltProtocols
{
	/// <summary>
	/// The transaction kinds a history query's Actions list holds. The values are the server's
	/// transaction kinds (VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE) where one exists, so the
	/// list goes to the server unchanged; moves and rollbacks have values of their own.
	/// </summary>
	public enum VaultWorkingFolderEvent
	{
		wfeAdd = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.ADD,
		wfeBranchFile = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.BRANCH,
		wfeCheckIn = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.CHECKIN,
		wfeLabel = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.CREATE_LABEL,
		wfeDelete = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.DELETE,
		wfeObliterate = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.OBLITERATE,
		wfePinUnpin = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.PIN,
		wfeRename = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.RENAME,
		wfeShareFile = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.SHARE,
		wfeUndelete = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UNDELETE,
		wfePropertyChange = VaultHistoryQueryRequest.ENUM_TRANSACTIONTYPE.UPDATE,
		wfeMove = 100,
		wfeRollback = 101
	}
}
