namespace VaultClientOperationsLib
{
	/// <summary>
	/// Which time a fetched file gets on disk: the current time, the file's modification
	/// time as recorded in the repository, or the time of its check in. None leaves the
	/// time the file system gives. The values are the positions in Tools - Options' list,
	/// whose index the option "FileTime" stores.
	/// </summary>
	public enum SetFileTimeType
	{
		None			= -1,
		Current			= 0,
		Modification	= 1,
		CheckIn			= 2
	}
}
