using System;

namespace VaultClientPresentationLib
{
	// Goto Type Enumeration
	public enum GotoType
	{
		/// <summary>
		/// Selects whether a goto request is matched against an item ID or a keyword.
		/// </summary>
		ItemID,
		Keyword
	}
}
