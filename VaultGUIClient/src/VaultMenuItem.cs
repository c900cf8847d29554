using System;
using System.Windows.Forms;

namespace VaultGUIClient
{
	/// <summary>
	/// A main menu item that carries what it stands for in its Tag: the VaultGUIClientCommand it
	/// runs (read by FormMain.MenuHandler and GUIClientInstance.AreCommandsEnabled) or, for a
	/// history favorite, the VaultHistoryFavorite.
	/// </summary>
	public class VaultMenuItem : MenuItem
	{
		/// <summary>
		/// An item showing strText that calls onClick (may be null for a submenu parent) with tag
		/// as its Tag.
		/// </summary>
		public VaultMenuItem(string strText, EventHandler onClick, object tag) : base(strText, onClick)
		{
			Tag = tag;
		}
	}
}
