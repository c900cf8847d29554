namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by the work item pages (TabManager.NotifyLinkNotationLinkClicked) when a link to the item itemid was clicked.
	/// </summary>
	public delegate void LinkNotationLinkClicked(int itemid);
}
