namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported when the client starts to disconnect from a server.
	/// </summary>
	public class ProgressMessageDisconnectBegin : ProgressMessage
	{
		/// <summary>The message for the server strServer.</summary>
		public ProgressMessageDisconnectBegin( string strServer ) : base( MessageLevel.Information, string.Format( "Disconnecting from {0}...", strServer ) )
		{
		}
	}
}
