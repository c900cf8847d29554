namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of version nVersion of the item strPath has ended.
	/// </summary>
	public class ProgressMessageGetHistoricalVersionEndFileOrFolder : ProgressMessage
	{
		public ProgressMessageGetHistoricalVersionEndFileOrFolder( long nVersion, string strPath ) : base( "Got version " + nVersion.ToString() + " of " + strPath + "." )
		{
		}
	}
}
