namespace VaultClientOperationsLib
{
	#region TreeNode Constants
	/// <summary>
	/// The kind of a pending change (ChangeSetItem.Type). The first seven came from the
	/// server object model (VaultServiceBase), which never used them; the client needs the
	/// rest for the other kinds of change. The names of a transaction's history (Add,
	/// PinItem, MoveBranchObject, ...) are the same kinds as the pending changes' (a folder
	/// export writes one and its import reads the other).
	/// </summary>
	public enum ChangeSetItemType
	{
		Modified		= 0,
		Unmodified		= 1,
		CreateFolder		= 2,
		AddFile			= 3,
		DeleteFile		= 4,
		AddFolder		= 5,
		AddPartialFolder	= 6,
		DeleteFolder		= 7,
		Rename			= 8,
		Move			= 9,
		Share			= 10,
		ShareBranch		= 11,
		CopyBranch		= 12,
		Pin			= 13,
		Unpin			= 14,
		Undelete		= 15,
		Rollback		= 16,
		Snapshot		= 17,
		Obliterate		= 18,
		CheckedOutMissing	= 19,
		ChangeExtProperties	= 20,
		ChangeFileProperties	= 21,
		ChangeFileAttribute	= 22,
		ChangeProperties	= ChangeFileProperties,
		SystemDeleteFolder	= 24,
		Add			= AddFile,
		Added			= 26,
		Edited			= 27,
		CheckIn			= 28,
		MakeCheckin		= 29,
		Update			= 30,
		PinItem			= Pin,
		UnpinItem		= Unpin,
		MoveBranchObject	= Move,
		DeleteBranch		= DeleteFolder,
		SnapshotBranch		= Snapshot,
		UpgradeBranch		= 36,
		UpgradeCheckIn		= 37,
		UpgradeLabel		= 38,
		PromoteUpgrade		= 39,
		DemoteUpgrade		= 40,
		SimpleLabel		= 41,
		RecursiveLabel		= 42,
		VRegister		= 43,
		VUnregister		= 44
	}
	#endregion TreeNode Constants
}
