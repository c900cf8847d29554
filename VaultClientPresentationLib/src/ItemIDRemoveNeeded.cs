namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by the work item pages (TabManager.NotifyItemIDRemoved) when the item id was unchecked for the commit.
	/// </summary>
	public delegate void ItemIDRemoveNeeded(int id);
}
