using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// A request from a history view to get, or check out, the version a history item names.
	/// </summary>
	public class VaultHistoryGetCheckoutCommand
	{
		/// <summary>The history item (its object, version and name).</summary>
		public VaultHistoryItemBase vhib;
		/// <summary>The window that owns the dialogs the command shows.</summary>
		public IWin32Window Owner;

		/// <summary>A command for the item item, with dialogs owned by owner.</summary>
		public VaultHistoryGetCheckoutCommand(VaultHistoryItemBase item, IWin32Window owner)
		{
			vhib = item;
			Owner = owner;
		}
	}
}
