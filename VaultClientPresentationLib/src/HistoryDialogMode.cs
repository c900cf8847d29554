/*
 * Three history dialog modes: running a query, editing or adding a favorite.
 */
using System.Security.Cryptography;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	// History Dialog Mode Enumeration
	public enum HistoryDialogMode
	{
		HistoryQuery,
		EditFavorite,
		AddFavorite
	}
}
