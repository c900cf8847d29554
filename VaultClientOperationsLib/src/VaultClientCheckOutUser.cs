namespace VaultClientOperationsLib
{
	/// <summary>
	/// One user's check out of a file: who, on which machine, into which local path, and
	/// the lock kind (VaultClientFile.EXCLUSIVE_LOCK or NON_EXCLUSIVE_LOCK).
	/// </summary>
	public class VaultClientCheckOutUser
	{
		public string Name = string.Empty;
		public string Hostname = string.Empty;
		public string LocalPath = string.Empty;
		public string RepPath = string.Empty;
		public int LockType = VaultClientFile.NON_EXCLUSIVE_LOCK;

		public VaultClientCheckOutUser()
		{
		}

		public VaultClientCheckOutUser( string strName, string strHostname, string strLocalPath, string strRepPath, int nLockType )
		{
			Name = strName;
			Hostname = strHostname;
			LocalPath = strLocalPath;
			RepPath = strRepPath;
			LockType = nLockType;
		}
	}
}
