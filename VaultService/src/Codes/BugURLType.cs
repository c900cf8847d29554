namespace VaultService
{
	/// <summary>
	/// The bug-tracking application a repository's comments link to (VaultRepositoryOptions.BugTrackingApp;
	/// also the values of the admin page's drop-down, in this order).
	/// </summary>
	public enum BugURLType
	{
		/// <summary>Comments link nowhere.</summary>
		NoLink = 0,
		/// <summary>Bug numbers in comments link to a FogBugz server.</summary>
		FogBugz = 1
	}
}
