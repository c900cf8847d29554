using System;

namespace VaultWebLib
{
	/// <summary>
	/// Handler of a web client menu entry's Click; sender is the entry clicked.
	/// </summary>
	public delegate void WebMenuEntryEvent(object sender, EventArgs e);
}
