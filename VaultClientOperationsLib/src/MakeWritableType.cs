namespace VaultClientOperationsLib
{
	/// <summary>
	/// Whether files fetched into a working folder are left writable. Off and Never keep
	/// every file read-only unless it is checked out; CleanOnly and Files make the fetched
	/// files writable; If_Not_Exclusive makes a file writable unless someone holds an
	/// exclusive lock on it.
	/// </summary>
	public enum MakeWritableType
	{
		Off					= 0,
		Never				= Off,
		CleanOnly			= 1,
		Files				= 2,
		MakeWritable		= Files,
		FileGetReadWrite	= Files,
		If_Not_Exclusive	= 3
	}
}
