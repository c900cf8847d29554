/*
 * Pairs a repository explorer selection with a saved history favorite.
 */
using VaultLib;

namespace VaultClientPresentationLib
{
	public struct HistoryFavoriteQueryCommand
	{
		public RepositoryExplorer.RepositoryExplorerSelection RepositoryExplorer;
		public VaultHistoryFavorite HistoryFavItem;
	}
}
