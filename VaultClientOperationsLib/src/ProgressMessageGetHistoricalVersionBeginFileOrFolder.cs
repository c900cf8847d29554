namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported around a get of other versions than the latest: "Getting version {0} of {1}..."
	/// </summary>
	public class ProgressMessageGetHistoricalVersionBeginFileOrFolder : ProgressMessage
	{
		/// <summary>The message for the arguments given.</summary>
		public ProgressMessageGetHistoricalVersionBeginFileOrFolder( long nVersion, string strPath ) : base( MessageLevel.Information, string.Format( "Getting version {0} of {1}...", nVersion, strPath ) )
		{
		}
	}
}
