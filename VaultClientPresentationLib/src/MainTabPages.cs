namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for MainTabPages.
	/// </summary>
	public enum MainTabPages
	{
		/// <summary>
		/// NotSet is first and takes value 0, so it is the default when no tab is chosen.
		/// </summary>
		NotSet,
		PendingChangesetView,
		MessageView,
		StatusSearchView,
		EmailView,
		NotificationsView,
		FindInFilesResults,
		/// <summary>
		/// The main window's tabs as VaultGUIClient's FormMain reports them to the search view.
		/// </summary>
		PendingChangeSet,
		Messages,
		Search,
		Unknown
	}
}
