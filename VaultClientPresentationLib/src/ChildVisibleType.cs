namespace VaultClientPresentationLib
{
	/// <summary>
	/// Whether the client shows a child window, and how (ChildVisibleChangedEvent).
	/// </summary>
	public enum ChildVisibleType
	{
		None,
		Visible,
		Modal
	}
}
