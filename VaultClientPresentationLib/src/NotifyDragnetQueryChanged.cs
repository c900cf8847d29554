namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by a query editor (QueryControl.QueryChanged) when the user changes the query.
	/// </summary>
	public delegate void NotifyDragnetQueryChanged();
}
