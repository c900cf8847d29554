using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The server's users (their logins and IDs), as the history filter offers them.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// The server's users, each with its UserID and Login, read from the server; empty while
		/// not connected. Throws VaultClientException when the server refuses.
		/// </summary>
		public VaultUser[] GetUserList()
		{
			VaultUser[] users = new VaultUser[0];
			if ( _connection == null || !_connection.Connected )
			{
				return users;
			}
			CheckStatus( _connection.Service.GetUserList( ref users ), "GetUserList" );
			return ( users != null ) ? users : new VaultUser[0];
		}
	}
}
