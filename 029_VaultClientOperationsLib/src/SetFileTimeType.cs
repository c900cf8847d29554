namespace VaultClientOperationsLib
{
	/// <summary>
	/// Which time a fetched file gets on disk: the current time, the file's modification
	/// time as recorded in the repository, or the time of its check in. None leaves the
	/// time the file system gives.
	/// </summary>
	public enum SetFileTimeType
	{
		None			= 0,
		Current			= 1,
		Modification	= 2,
		CheckIn			= 3
	}
}
