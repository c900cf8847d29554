namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported around a get of other versions than the latest: "Got version {0} of {1}."
	/// </summary>
	public class ProgressMessageGetHistoricalVersionEndFileOrFolder : ProgressMessage
	{
		/// <summary>The message for the arguments given.</summary>
		public ProgressMessageGetHistoricalVersionEndFileOrFolder( long nVersion, string strPath ) : base( MessageLevel.Information, string.Format( "Got version {0} of {1}.", nVersion, strPath ) )
		{
		}
	}
}
