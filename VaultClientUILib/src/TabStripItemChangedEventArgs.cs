using System;

namespace VaultClientUILib
{
	/// <summary>
	/// The item of a VsTabStrip that was added, removed or selected, and which of these happened.
	/// </summary>
	public class TabStripItemChangedEventArgs : EventArgs
	{
		private VsTabStripItem _item;
		private VsTabStripItemChangeTypes _changeType;

		public TabStripItemChangedEventArgs(VsTabStripItem item, VsTabStripItemChangeTypes changeType)
		{
			_item = item;
			_changeType = changeType;
		}

		/// <summary>
		/// The item concerned; null when the selection was cleared.
		/// </summary>
		public VsTabStripItem Item
		{
			get { return _item; }
		}

		/// <summary>
		/// What happened to Item.
		/// </summary>
		public VsTabStripItemChangeTypes ChangeType
		{
			get { return _changeType; }
		}
	}
}
