namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a Get does with a working file that was modified locally: keep it
	/// (SkipFileIfModified), replace it (OverWrite), or nothing special (None: a file that
	/// is not modified is replaced, a modified one is kept and reported).
	/// </summary>
	public enum MergeType
	{
		None				= 0,
		OverWrite			= 1,
		SkipFileIfModified	= 2
	}
}
