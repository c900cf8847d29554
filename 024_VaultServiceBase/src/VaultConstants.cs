namespace VaultServiceBase
{
	#region Logging Constants
	public enum VaultLogEntryType
	{
		/// <summary>
		/// The numeric values are used as they are; the log-level filter tests Error and
		/// ForcedInformation by name.
		/// </summary>
		Information		= 1,
		ForcedInformation	= 2,
		Debug			= 3,
		Error			= 4
	}
	#endregion Logging Constants

	#region Active Locking Constants
	public enum AppLockType
	{
		Shared			= 1,
		Update			= 2,
		IntentShared		= 3,
		IntentExclusive	= 4,
		Exclusive		= 5
	}
	#endregion Active Locking Constants

	#region TreeNode Constants
	public enum ChangeSetItemType
	{
		Modified		= 0,
		Unmodified		= 1,
		CreateFolder		= 2,
		AddFile			= 3,
		DeleteFile		= 4,
		AddFolder		= 5,
		AddPartialFolder	= 6
	}
	#endregion TreeNode Constants

	#region TreeView Constants
	/// <summary>
	/// AffectsOwnerFolder: When the ownerfolder FSObject is defined
	/// AffectsPinnedOwnerFolder: When the affected file's folder is pinned, and ownerfolder != a child of the selected FSObject
	/// AffectsFSObject: When the affected, pinned FSObject itself is a file or folder
	/// </summary>
	public enum VaultAffectedShareFolderEntryType
	{
		AffectsOwnerFolder		= 0,
		AffectsPinnedOwnerFolder,
		AffectsFSObject
	}
	#endregion TreeView Constants

	#region WorkingDirectr
	public enum LabelFormat
	{
		/// <summary>
		/// The values start at 2, so 0 and 1 are not valid members.
		/// </summary>
		NamedPathHashLabel		= 2,
		ObjIDPathHashLabel		= 3
	}
	#endregion WorkingDirectry
}
