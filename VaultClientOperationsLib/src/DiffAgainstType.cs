namespace VaultClientOperationsLib
{
	/// <summary>
	/// What an item is compared with in a diff. The ds_ values name the version choices of
	/// the history and label diffs.
	/// </summary>
	public enum DiffAgainstType
	{
		WorkingFolder				= 0,
		LatestVersion				= 1,
		PreviousVersion				= 2,
		Labeled						= 3,
		FileInVault					= 4,
		FolderInVault				= 5,
		ExternalFile				= 6,
		ExternalFolder				= 7,
		ds_Current_version			= 8,
		ds_LastCheckedIn			= 9,
		ds_Net_Prev_Version			= 10,
		ds_Contextual_Prev_Version	= 11,
		ds_AnyOtherVersion			= 12
	}
}
