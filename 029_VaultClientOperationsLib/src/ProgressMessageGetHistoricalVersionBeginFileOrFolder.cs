namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of version nVersion of the item strPath starts.
	/// </summary>
	public class ProgressMessageGetHistoricalVersionBeginFileOrFolder : ProgressMessage
	{
		public ProgressMessageGetHistoricalVersionBeginFileOrFolder( long nVersion, string strPath ) : base( "Getting version " + nVersion.ToString() + " of " + strPath + "..." )
		{
		}
	}
}
