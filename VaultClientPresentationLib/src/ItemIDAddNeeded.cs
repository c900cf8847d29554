namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by the work item pages (TabManager.NotifyItemIDRefreshNeeded) when items were checked for the commit.
	/// </summary>
	public delegate void ItemIDAddNeeded(System.Collections.Generic.List<MantisLib.MantisItemExpanded> bugs);
}
