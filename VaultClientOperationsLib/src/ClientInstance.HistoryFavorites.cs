using System.Collections.Generic;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The user's saved history queries (history favorites), kept on the server.
	/// </summary>
	public partial class ClientInstance
	{
		private List<VaultHistoryFavorite> _historyFavorites = null;

		/// <summary>
		/// The user's history favorites (with their query details), read from the server on
		/// first use after a login or RefreshHistoryFavorites; empty while not connected.
		/// </summary>
		public List<VaultHistoryFavorite> HistoryFavorites
		{
			get
			{
				if ( _historyFavorites == null && _connection != null && _connection.Connected )
				{
					RefreshHistoryFavorites();
				}
				return ( _historyFavorites != null ) ? _historyFavorites : new List<VaultHistoryFavorite>();
			}
		}

		/// <summary>Reads the user's history favorites from the server again.</summary>
		public void RefreshHistoryFavorites()
		{
			VaultHistoryFavorite[] favs = new VaultHistoryFavorite[0];
			CheckStatus( _connection.Service.GetHistoryFavorites( ref favs, true ), "GetHistoryFavorites" );
			_historyFavorites = new List<VaultHistoryFavorite>( ( favs != null ) ? favs : new VaultHistoryFavorite[0] );
		}

		/// <summary>Saves a new history favorite and reads the list again.</summary>
		public void AddHistoryFavorite( VaultHistoryFavorite fav )
		{
			CheckStatus( _connection.Service.AddHistoryFavorite( fav ), "AddHistoryFavorite" );
			RefreshHistoryFavorites();
		}

		/// <summary>Stores a changed history favorite and reads the list again.</summary>
		public void ModifyHistoryFavorite( VaultHistoryFavorite fav )
		{
			CheckStatus( _connection.Service.ModifyHistoryFavorite( fav ), "ModifyHistoryFavorite" );
			RefreshHistoryFavorites();
		}

		/// <summary>Deletes the history favorites nFavIDs and reads the list again.</summary>
		public void DeleteHistoryFavorites( int[] nFavIDs )
		{
			CheckStatus( _connection.Service.DeleteHistoryFavorite( nFavIDs ), "DeleteHistoryFavorite" );
			RefreshHistoryFavorites();
		}
	}
}
