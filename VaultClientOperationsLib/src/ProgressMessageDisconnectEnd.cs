namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported when the client has disconnected from a server.
	/// </summary>
	public class ProgressMessageDisconnectEnd : ProgressMessage
	{
		/// <summary>The message for the server strServer.</summary>
		public ProgressMessageDisconnectEnd( string strServer ) : base( MessageLevel.Information, string.Format( "Disconnected from {0}.", strServer ) )
		{
		}
	}
}
