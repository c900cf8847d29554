namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a get does with the working copy of an item deleted from the repository (the user
	/// option DeleteLocally holds one of the first three).
	/// </summary>
	public enum PerformDeletionsType
	{
		/// <summary>Leave the working copy.</summary>
		DoNotRemoveWorkingCopy = 0,
		/// <summary>Delete the working copy.</summary>
		RemoveWorkingCopy = 1,
		/// <summary>Delete the working copy only when it was not modified.</summary>
		RemoveWorkingCopyIfUnmodified = 2,
		/// <summary>Do what the DeleteLocally option says, without asking.</summary>
		ON_VaultClientSettings_Silently = 3
	}
}
