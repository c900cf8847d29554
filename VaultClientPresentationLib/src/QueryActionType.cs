namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work item queries a Fortress tree node or the Goto dialog runs.
	/// </summary>
	public enum QueryActionType
	{
		None,
		Open,
		MyOpen,
		NewItems,
		ModifiedItems,
		Comments,
		RecentAdds,
		RecentUpdates,
		RecentComments,
		ItemID,
		FilterQuery,
		OpenCustomQuery,
		SavedQuery
	}
}
