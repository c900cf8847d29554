namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a get does with a working file whose repository file was deleted (the user option
	/// "DeleteLocally").
	/// </summary>
	public enum PerformDeletionsType
	{
		/// <summary>The working file is kept.</summary>
		DoNotRemoveWorkingCopy = 0,
		/// <summary>The working file is removed when it was not modified.</summary>
		RemoveWorkingCopyIfUnmodified = 1,
		/// <summary>The working file is removed.</summary>
		RemoveWorkingCopy = 2,
		/// <summary>The client's own setting decides, without asking.</summary>
		ON_VaultClientSettings_Silently = 3
	}
}
