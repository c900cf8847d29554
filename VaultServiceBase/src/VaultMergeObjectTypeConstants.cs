namespace VaultServiceBase
{
	/// <summary>
	/// Whether a file's versions can be merged (-1, as stored, means the server's default).
	/// </summary>
	public enum VaultMergeObjectTypeConstants
	{
		/// <summary>A binary file: not mergeable.</summary>
		vltNotMergeable = 1,
		/// <summary>A text file that can be merged.</summary>
		vltMergeableText = 2
	}
}
