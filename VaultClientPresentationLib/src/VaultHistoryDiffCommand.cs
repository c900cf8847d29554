using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// A request from a history view to diff history items; the first item is the one compared.
	/// </summary>
	public class VaultHistoryDiffCommand
	{
		private VaultHistoryItemBase[] _arItems;

		/// <summary>The window that owns the dialogs the diff shows.</summary>
		public IWin32Window Owner;

		/// <summary>A diff of the items arItems, with dialogs owned by owner.</summary>
		public VaultHistoryDiffCommand(VaultHistoryItemBase[] arItems, IWin32Window owner)
		{
			_arItems = (arItems != null) ? arItems : new VaultHistoryItemBase[0];
			Owner = owner;
		}

		/// <summary>The history items to diff, in the order given.</summary>
		public VaultHistoryItemBase[] GetItems()
		{
			return _arItems;
		}
	}
}
